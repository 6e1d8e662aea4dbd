/*
 * Sends one HTML email over SMTP and reports the outcome as a ResponseVM instead of throwing.
 * SendEmail fills in a default mail server from CompanySettings when none is given, configures the
 * SmtpClient from it, builds the message, then adds recipients, alternate view and attachments.
 * Each failure (no usable recipient, a bad address, a missing attachment, an SMTP error) returns
 * early with IsSuccessful false and a message. When the server's SSL mode is Auto and sending
 * fails, the method switches the caller's mail server to no SSL and calls itself once more.
 */
using System;
using System.Net.Mail;
using FensaTix.Utility;
using DataManagerAPI.Databases.RetailCamControlPanel;
using System.Net;
using FensaTix.Utility.ViewModel;
using ResponseVM = DataManagerAPI.ViewModels.ResponseVM;
using FensaTix.TORTELIOEnum;

namespace FensaTix.Service
{
    public class EmailService
    {
        public ResponseVM SendEmail(ValueObject.Email email)
        {
            ResponseVM result = new ResponseVM();
            try
            {
                NetworkCredential loginInfo = new NetworkCredential();
                SmtpClient smtp = new SmtpClient();
                MailMessage message = new MailMessage();

                string from = "";
                // A null email skips everything, and the new ResponseVM is returned with none of
                // its fields set.
                if (email != null)
                {
                    if (email.mailServer == null)
                    {
                        // This writes the default server back onto the caller's email object, so a
                        // retry or a later send reuses it.
                        email.mailServer = new ValueObject.MailServer(new CompanySettings());
                    }
                    if (email.mailServer != null)
                    {
                        smtp.Host = email.mailServer.SMTPServer != null ? email.mailServer.SMTPServer : "";
                        smtp.Port = email.mailServer.SMTPPort;
                        // Default credentials are used only when the server needs no login;
                        // otherwise the username and password below are set as Credentials.
                        smtp.UseDefaultCredentials = !email.mailServer.SMTPRequiredAuthentication;
                        smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                        // SSL is on for every mode except No, so Auto starts with SSL and relies
                        // on the retry in the SMTP catch block.
                        smtp.EnableSsl = email.mailServer.SMTPUseSSL != SSLType.No;
                        from = email.mailServer.SMTPFrom;
                        if (email.mailServer.SMTPRequiredAuthentication)
                        {
                            loginInfo.UserName = email.mailServer.SMTPUsername;
                            loginInfo.Password = email.mailServer.SMTPPassword;
                            smtp.Credentials = loginInfo;
                        }
                        // An empty or malformed sender address throws here and is caught by the
                        // outer handler, which returns the exception's own message.
                        message.From = new MailAddress(from);
                        message.IsBodyHtml = true;
                        message.Body = email.MessageContent;
                        message.Subject = email.Subject;

                        try
                        {
                            if (email.RecipientEmailList != null && email.RecipientEmailList.Count > 0)
                            {
                                foreach (var toEmail in email.RecipientEmailList)
                                {
                                    // Empty entries and any address containing the filtered
                                    // monitoring address are skipped silently rather than
                                    // rejected.
                                    if (!toEmail.IsNullOrEmpty() && !toEmail.Contains("mail.monitor@mailcheck.example"))
                                    {
                                        // A malformed address makes MailAddress throw; the catch
                                        // below turns that into "Contains Invalid Mail Address"
                                        // and nothing is sent.
                                        message.To.Add(new MailAddress(toEmail));
                                    }
                                }
                            }
                            if (email.Cc != null)
                            {
                                foreach (var toEmail in email.Cc)
                                {
                                    if (!toEmail.IsNullOrEmpty() && !toEmail.Contains("mail.monitor@mailcheck.example"))
                                    {
                                        message.CC.Add(new MailAddress(toEmail));
                                    }
                                }
                            }

                            if (email.AlternateView != null)
                            {
                                message.AlternateViews.Add(email.AlternateView);
                            }
                            if (email.Bcc != null)
                            {
                                foreach (var toEmail in email.Bcc)
                                {
                                    if (!toEmail.IsNullOrEmpty() && !toEmail.Contains("mail.monitor@mailcheck.example"))
                                    {
                                        message.Bcc.Add(new MailAddress(toEmail));
                                    }
                                }
                            }

                            // After filtering, the send is refused unless at least one To, CC or
                            // Bcc address is left.
                            if ((message.To == null || (message.To != null && message.To.Count == 0)) && (message.CC == null || (message.To != null && message.CC.Count == 0)) && (message.Bcc == null || (message.Bcc != null && message.Bcc.Count == 0)))
                            {
                                result.IsSuccessful = false;
                                result.ErrorMessage = "Recipient not found.";
                                return result;
                            }
                        }
                        catch (Exception ex)
                        {
                            result.IsSuccessful = false;
                            result.ErrorMessage = $"Contains Invalid Mail Address.";
                            result.ExtraInformation = ex.GetExceptionDetails();
                            return result;
                        }

                        if (email.Attachments != null)
                        {
                            foreach (var attachment in email.Attachments)
                            {
                                string logPath = attachment;
                                // Entries that start with "http" are downloaded first; on success
                                // the ResponseVM's ErrorMessage holds the local path. If the
                                // download fails, logPath keeps the URL, File.Exists returns
                                // false, and the method reports the attachment as not found.
                                if (attachment.StartsWith("http"))
                                {
                                    ResponseVM response = attachment.DownloadFileIfExists();
                                    if(response.IsSuccessful)
                                        logPath = response.ErrorMessage;
                                }
                                    
                                // The first missing file stops the whole send, so the email goes
                                // out only when every attachment resolves.
                                if (System.IO.File.Exists(logPath))
                                    message.Attachments.Add(new Attachment(logPath));
                                else
                                {
                                    result.IsSuccessful = false;
                                    result.ErrorMessage = $"Attachment not found. File Name: {logPath}";
                                    return result;
                                }
                            }
                        }

                        try
                        {
                            // Send blocks until the SMTP server accepts or rejects the message.
                            smtp.Send(message);
                            message.Dispose();
                            result.IsSuccessful = true;
                            result.ErrorMessage = "Successfully Sent";
                        }
                        catch (SmtpException smtpEx)
                        {
                            // With Auto, the first failure sets the mode to No and resends the
                            // same email. In that second call SMTPUseSSL is No, so a further
                            // failure takes the else branch and recursion stops after one retry.
                            if(email.mailServer.SMTPUseSSL == SSLType.Auto)
                            {
                                email.mailServer.SMTPUseSSL = SSLType.No;
                                // The recursive call's ResponseVM fully replaces this one, so the
                                // caller sees only the retry's outcome.
                                result = this.SendEmail(email);
                            }
                            else
                            {
                                result.IsSuccessful = false;
                                result.ErrorMessage = smtpEx.Message;
                                result.ExtraInformation = smtpEx.GetExceptionDetails();
                            }
                        }
                    }
                    else
                    {
                        result.IsSuccessful = false;
                        result.ErrorMessage = "Mail Server Not Found!";
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything thrown outside the inner handlers, such as a bad sender address or an
                // SmtpClient setup error, ends up here with the exception text in ErrorMessage.
                result.IsSuccessful = false;
                result.ErrorMessage = ex.Message;
                result.ExtraInformation = ex.GetExceptionDetails();
            }
            return result;
        }
    }
}
