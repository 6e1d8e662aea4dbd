using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Newtonsoft.Json;
using QRCoder;
using RestSharp;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Electronic shelf labels: draws a label's bitmap from its template (Esltemplates: the items as the JSON of an
    /// EslTemplateDetail, the label model whose pixel size the EslModelDetail setting gives), gives it as a PNG (base64)
    /// or as the byte string a label takes, and pushes byte strings to the labels through the counter (FfcSerial) that
    /// serves them, at the EslAccessPointURL setting. The byte string is the hex of two planes of one bit a pixel, rows
    /// from the top, each row filled to whole bytes: first the black pixels, then the coloured (red) ones.
    /// </summary>
    public class ElectronicShelfLabelService
    {
        public ElectronicShelfLabelService()
        {
        }

        /// <summary>
        /// The label drawn with the payload's booking details, as its byte string. The template is TemplateId, or else
        /// the one linked to EslSerial.
        /// </summary>
        public ResponseVM GetImageByteString(EslPayload eslPayload)
        {
            return Drawn(() =>
            {
                string templateId = eslPayload.TemplateId;
                if (templateId.IsNullOrEmpty())
                {
                    using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
                    {
                        templateId = context.EslTags.Where(w => w.Serial == eslPayload.EslSerial).Select(s => s.EsltemplateId).FirstOrDefault()?.ToString();
                    }
                }
                return templateId;
            }, null, eslPayload.DrawingEslImagePayload, ToByteString);
        }

        /// <summary>
        /// The template drawn with its items' own contents, as a PNG (base64): the posted TemplateJsonObject when there
        /// is one, else the stored template; the size is that of the stored template's label model.
        /// </summary>
        public ResponseVM PreviewEslTemplate(EslPreviewPayload eslPreviewPayload)
        {
            return Drawn(() => eslPreviewPayload.TemplateId, eslPreviewPayload.TemplateJsonObject, null, ToPngBase64);
        }

        /// <summary>
        /// The label of template TemplateId drawn with the payload's booking details, as a PNG (base64): the bitmap that
        /// SyncEslBitmapImage pushes.
        /// </summary>
        public ResponseVM DrawEslBitmapImage(EslPayload eslPayload)
        {
            return Drawn(() => eslPayload.TemplateId, null, eslPayload.DrawingEslImagePayload, ToPngBase64);
        }

        /// <summary>
        /// Pushes each bitmap (a PNG or other image, base64) as its byte string to the label EslSerial through the counter
        /// FfcSerial, and logs each push that the counter took as a Sync action of the user (0: a module). Not successful
        /// when a list is missing or a push failed; ErrorMessage names the labels that failed.
        /// </summary>
        public ResponseVM SyncEslBitmapImage(long userId, List<EslSyncPayload> eslSyncPayloadList)
        {
            ResponseVM result = new ResponseVM();
            if (eslSyncPayloadList == null || eslSyncPayloadList.Count == 0)
            {
                result.ErrorMessage = "No ESL bitmap to sync.";
                return result;
            }

            string accessPointUrl = SystemSettingService.GetRCCPSystemSetting("EslAccessPointURL");
            if (accessPointUrl.IsNullOrEmpty())
            {
                result.ErrorMessage = "The EslAccessPointURL setting is missing.";
                return result;
            }

            List<string> failed = new List<string>();
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                foreach (EslSyncPayload eslSyncPayload in eslSyncPayloadList)
                {
                    try
                    {
                        string tagByteString;
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(eslSyncPayload.BitmapPayload)))
                        using (Bitmap bitmap = new Bitmap(stream))
                        {
                            tagByteString = ToByteString(bitmap);
                        }

                        CounterConfigurationEslPayload payload = new CounterConfigurationEslPayload
                        {
                            TagSerial = eslSyncPayload.EslSerial,
                            ChipSerial = eslSyncPayload.FfcSerial,
                            Command = "UpdateImage",
                            TagByteString = tagByteString
                        };
                        RestRequest request = new RestRequest(Method.POST);
                        request.AddParameter("application/json", JsonConvert.SerializeObject(payload), ParameterType.RequestBody);
                        IRestResponse response = new RestClient(accessPointUrl + Uri.EscapeDataString(eslSyncPayload.FfcSerial ?? "") + "/tags").Execute(request);
                        if (!response.IsSuccessful)
                        {
                            failed.Add(eslSyncPayload.EslSerial + " (" + (int)response.StatusCode + " " + response.Content + ")");
                            continue;
                        }

                        context.EslactionLogs.Add(new EslactionLogs
                        {
                            EslActionId = (int)EslActionID.Sync,
                            EslSerial = eslSyncPayload.EslSerial,
                            UserId = userId,
                            ActionDateTime = DateTime.UtcNow
                        });
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        failed.Add(eslSyncPayload.EslSerial + " (" + ex.Message + ")");
                    }
                }
            }

            result.IsSuccessful = failed.Count == 0;
            result.ErrorMessage = failed.Count == 0 ? null : "Not synced: " + string.Join("; ", failed);
            return result;
        }

        /// <summary>
        /// What the labels of the template show: Data holds the EslUsageType's value and name.
        /// </summary>
        public ResponseVM GetUsageType(string templateId)
        {
            ResponseVM result = new ResponseVM();
            if (!long.TryParse(templateId, out long id))
            {
                result.ErrorMessage = "Not a template id: " + templateId;
                return result;
            }
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                Esltemplates template = context.Esltemplates.Where(w => w.Id == id).FirstOrDefault();
                if (template == null)
                {
                    result.ErrorMessage = "No ESL template has the id " + id;
                    result.Message = "Template not found.";
                    return result;
                }
                result.Data = new { UsageType = template.UsageType, UsageTypeName = ((EslUsageType)template.UsageType).ToString() };
                result.IsSuccessful = true;
            }
            return result;
        }

        /// <summary>
        /// Unlinks the label from its area space. Not successful for an id that is not a Guid or a label with no link.
        /// </summary>
        public ResponseVM DeleteEslAreaSpaceLink(string eslId)
        {
            ResponseVM result = new ResponseVM();
            if (!Guid.TryParse(eslId, out Guid id))
            {
                result.ErrorMessage = "Not an ESL id: " + eslId;
                return result;
            }
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                List<EslAreaSpaceLinks> links = context.EslAreaSpaceLinks.Where(w => w.EslId == id).ToList();
                if (links.Count == 0)
                {
                    result.ErrorMessage = "The ESL " + eslId + " is not linked to an area space.";
                    return result;
                }
                context.EslAreaSpaceLinks.RemoveRange(links);
                context.SaveChanges();
            }
            result.IsSuccessful = true;
            return result;
        }

        /// <summary>
        /// The template (its id read first) drawn as DrawTemplate draws it and turned into the answer's Data; the
        /// drawing's error, or an exception's details, in ErrorMessage.
        /// </summary>
        private ResponseVM Drawn(Func<string> templateId, string templateJsonObject, EslImagePayload eslImagePayload, Func<Bitmap, object> convert)
        {
            ResponseVM result = new ResponseVM();
            try
            {
                using (Bitmap bitmap = DrawTemplate(templateId(), templateJsonObject, eslImagePayload, out string error))
                {
                    if (bitmap == null)
                    {
                        result.ErrorMessage = error;
                        return result;
                    }
                    result.Data = convert(bitmap);
                    result.IsSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetExceptionDetails();
            }
            return result;
        }

        /// <summary>
        /// Draws the template (its stored items, or the given JSON) at its label model's size; null with the reason in
        /// error when the template, its model's size or its items cannot be had.
        /// </summary>
        private Bitmap DrawTemplate(string templateId, string templateJsonObject, EslImagePayload eslImagePayload, out string error)
        {
            error = null;
            if (!long.TryParse(templateId, out long id))
            {
                error = "Not a template id: " + templateId;
                return null;
            }

            Esltemplates template;
            using (RetailCamControlPanelContext context = new RetailCamControlPanelContext())
            {
                template = context.Esltemplates.Where(w => w.Id == id).FirstOrDefault();
            }
            if (template == null)
            {
                error = "No ESL template has the id " + id;
                return null;
            }

            string modelName = ((EslModelEnum)template.EslModel).ToString();
            string modelDetailValue = SystemSettingService.GetRCCPSystemSetting("EslModelDetail");
            EslModelDetail modelDetail = modelDetailValue.IsNullOrEmpty() ? null : JsonConvert.DeserializeObject<EslModelDetail>(modelDetailValue);
            Dimension dimension = modelDetail?.EslModelList?.Where(w => w.EslLabelName == modelName).Select(s => s.Dimension).FirstOrDefault();
            if (dimension == null || dimension.PixelWidth <= 0 || dimension.PixelHeight <= 0)
            {
                error = "The EslModelDetail setting gives no size for the label model " + modelName;
                return null;
            }

            string json = !templateJsonObject.IsNullOrEmpty() ? templateJsonObject : template.TemplateJsonObject;
            if (json.IsNullOrEmpty())
            {
                error = "The ESL template " + id + " has no items.";
                return null;
            }
            EslTemplateDetail detail = JsonConvert.DeserializeObject<EslTemplateDetail>(json);
            return Draw(detail, dimension, eslImagePayload);
        }

        /// <summary>
        /// Draws the items in their Order on a white label, over the base image when there is one. An item's content is
        /// the booking detail of its Name (Status, StartEndTime, BookedBy, AreaName) or, for a QR item, the QR text, when
        /// the payload has one; else its own Content. An item placed against another's side takes its Coordinates as the
        /// offset from that side.
        /// </summary>
        private Bitmap Draw(EslTemplateDetail detail, Dimension dimension, EslImagePayload eslImagePayload)
        {
            Bitmap bitmap = new Bitmap(dimension.PixelWidth, dimension.PixelHeight);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

                Image baseImage = LoadImage(detail.BaseImagePath);
                if (baseImage != null)
                {
                    using (baseImage)
                    {
                        graphics.DrawImage(baseImage, 0, 0, dimension.PixelWidth, dimension.PixelHeight);
                    }
                }

                List<EslTemplateItem> items = new List<EslTemplateItem>();
                new List<List<EslTemplateItem>> { detail.ColumnList, detail.FixedItemList, detail.CustomFieldItemList, detail.MiscItemList }
                    .Where(w => w != null).ToList().ForEach(list => items.AddRange(list));

                Dictionary<string, RectangleF> placed = new Dictionary<string, RectangleF>();
                foreach (EslTemplateItem item in items.OrderBy(o => o.Order))
                {
                    RectangleF rect = Place(item, placed);
                    string content = ContentOf(item, eslImagePayload);
                    Color foreground = ToColor(item.Color?.Foreground ?? EslDisplayColor.Black, Color.Black);
                    Color background = ToColor(item.Color?.Background ?? EslDisplayColor.None, Color.Empty);

                    if (background != Color.Empty)
                    {
                        using (SolidBrush brush = new SolidBrush(background))
                        {
                            graphics.FillRectangle(brush, rect);
                        }
                    }

                    switch (item.Type)
                    {
                        case EslTemplateItemType.Text:
                            DrawText(graphics, item, content, rect, foreground);
                            break;
                        case EslTemplateItemType.QR:
                            DrawQr(graphics, content, rect, foreground);
                            break;
                        case EslTemplateItemType.Barcode:
                            DrawCode39(graphics, content, rect, foreground);
                            break;
                        case EslTemplateItemType.BrandLogo:
                        case EslTemplateItemType.Image:
                            Image image = LoadImage(content);
                            if (image != null)
                            {
                                using (image)
                                {
                                    graphics.DrawImage(image, rect);
                                }
                            }
                            break;
                        case EslTemplateItemType.Rect:
                            using (Pen pen = new Pen(foreground, 1))
                            {
                                graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                            }
                            break;
                        case EslTemplateItemType.Circle:
                            using (Pen pen = new Pen(foreground, 1))
                            {
                                graphics.DrawEllipse(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                            }
                            break;
                        case EslTemplateItemType.Polygon:
                            DrawPolygon(graphics, content, rect, foreground);
                            break;
                        default:
                            break;
                    }

                    DrawBorder(graphics, item.ElementBorder, rect);
                    if (!item.Name.IsNullOrEmpty())
                    {
                        placed[item.Name] = rect;
                    }
                    item.TextFont?.Dispose();
                }
            }
            return bitmap;
        }

        private static RectangleF Place(EslTemplateItem item, Dictionary<string, RectangleF> placed)
        {
            RectangleF rect = new RectangleF(item.Coordinates, item.WidthHeight);
            if (item.RelativePosition == null || item.RelativePosition.TemplateItemName.IsNullOrEmpty()
                || !placed.TryGetValue(item.RelativePosition.TemplateItemName, out RectangleF other))
            {
                return rect;
            }
            switch (item.RelativePosition.Side)
            {
                case EslTemplateItemSide.Left:
                    rect.X = other.Left - rect.Width + item.Coordinates.X;
                    rect.Y = other.Top + item.Coordinates.Y;
                    break;
                case EslTemplateItemSide.Right:
                    rect.X = other.Right + item.Coordinates.X;
                    rect.Y = other.Top + item.Coordinates.Y;
                    break;
                case EslTemplateItemSide.Top:
                    rect.X = other.Left + item.Coordinates.X;
                    rect.Y = other.Top - rect.Height + item.Coordinates.Y;
                    break;
                case EslTemplateItemSide.Bottom:
                    rect.X = other.Left + item.Coordinates.X;
                    rect.Y = other.Bottom + item.Coordinates.Y;
                    break;
            }
            return rect;
        }

        private static string ContentOf(EslTemplateItem item, EslImagePayload eslImagePayload)
        {
            if (eslImagePayload == null)
            {
                return item.Content;
            }
            if (item.Type == EslTemplateItemType.QR && !eslImagePayload.QrDetails.IsNullOrEmpty())
            {
                return eslImagePayload.QrDetails;
            }
            RoomBookingDetails details = eslImagePayload.BookingDetails;
            if (details != null && !item.Name.IsNullOrEmpty())
            {
                switch (item.Name.ToLowerInvariant())
                {
                    case "status":
                        return details.Status;
                    case "startendtime":
                        return details.StartEndTime;
                    case "bookedby":
                        return details.BookedBy;
                    case "areaname":
                        return details.AreaName;
                }
            }
            return item.Content;
        }

        private static Color ToColor(EslDisplayColor color, Color none)
        {
            switch (color)
            {
                case EslDisplayColor.White:
                    return Color.White;
                case EslDisplayColor.Black:
                    return Color.Black;
                case EslDisplayColor.Colored:
                    return Color.Red;
                default:
                    return none;
            }
        }

        private static void DrawText(Graphics graphics, EslTemplateItem item, string content, RectangleF rect, Color foreground)
        {
            if (content.IsNullOrEmpty())
            {
                return;
            }
            using (Font defaultFont = new Font(FontFamily.GenericSansSerif, 12))
            using (SolidBrush brush = new SolidBrush(foreground))
            using (StringFormat format = new StringFormat { Alignment = item.Alignment, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(content, item.TextFont ?? defaultFont, brush, rect, format);
            }
        }

        /// <summary>
        /// The QR code of the text, as large as fits the item and centred in it.
        /// </summary>
        private static void DrawQr(Graphics graphics, string content, RectangleF rect, Color foreground)
        {
            if (content.IsNullOrEmpty())
            {
                return;
            }
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            using (SolidBrush brush = new SolidBrush(foreground))
            {
                int modules = data.ModuleMatrix.Count;
                int size = (int)Math.Floor(Math.Min(rect.Width, rect.Height) / modules);
                if (size < 1)
                {
                    size = 1;
                }
                float left = rect.X + (rect.Width - size * modules) / 2;
                float top = rect.Y + (rect.Height - size * modules) / 2;
                for (int y = 0; y < modules; y++)
                {
                    for (int x = 0; x < modules; x++)
                    {
                        if (data.ModuleMatrix[y][x])
                        {
                            graphics.FillRectangle(brush, left + x * size, top + y * size, size, size);
                        }
                    }
                }
            }
        }

        // Code 39: each character is nine bars and spaces (bar first), "1" wide and "0" narrow.
        private static readonly Dictionary<char, string> Code39 = new Dictionary<char, string>
        {
            { '0', "000110100" }, { '1', "100100001" }, { '2', "001100001" }, { '3', "101100000" }, { '4', "000110001" },
            { '5', "100110000" }, { '6', "001110000" }, { '7', "000100101" }, { '8', "100100100" }, { '9', "001100100" },
            { 'A', "100001001" }, { 'B', "001001001" }, { 'C', "101001000" }, { 'D', "000011001" }, { 'E', "100011000" },
            { 'F', "001011000" }, { 'G', "000001101" }, { 'H', "100001100" }, { 'I', "001001100" }, { 'J', "000011100" },
            { 'K', "100000011" }, { 'L', "001000011" }, { 'M', "101000010" }, { 'N', "000010011" }, { 'O', "100010010" },
            { 'P', "001010010" }, { 'Q', "000000111" }, { 'R', "100000110" }, { 'S', "001000110" }, { 'T', "000010110" },
            { 'U', "110000001" }, { 'V', "011000001" }, { 'W', "111000000" }, { 'X', "010010001" }, { 'Y', "110010000" },
            { 'Z', "011010000" }, { '-', "010000101" }, { '.', "110000100" }, { ' ', "011000100" }, { '$', "010101000" },
            { '/', "010100010" }, { '+', "010001010" }, { '%', "000101010" }, { '*', "010010100" }
        };

        /// <summary>
        /// The text as a Code 39 barcode between start and stop marks, stretched over the item's width (wide = 2
        /// narrow); characters Code 39 lacks are left out.
        /// </summary>
        private static void DrawCode39(Graphics graphics, string content, RectangleF rect, Color foreground)
        {
            if (content.IsNullOrEmpty())
            {
                return;
            }
            string text = "*" + new string(content.ToUpperInvariant().Where(w => w != '*' && Code39.ContainsKey(w)).ToArray()) + "*";
            List<int> widths = new List<int>();
            foreach (char character in text)
            {
                widths.AddRange(Code39[character].Select(s => s == '1' ? 2 : 1));
                widths.Add(1);
            }
            float unit = rect.Width / widths.Sum();
            float x = rect.X;
            using (SolidBrush brush = new SolidBrush(foreground))
            {
                for (int i = 0; i < widths.Count; i++)
                {
                    if (i % 10 % 2 == 0 && i % 10 != 9)
                    {
                        graphics.FillRectangle(brush, x, rect.Y, widths[i] * unit, rect.Height);
                    }
                    x += widths[i] * unit;
                }
            }
        }

        /// <summary>
        /// A filled polygon whose points ("x,y;x,y;…") are taken from the item's top left corner.
        /// </summary>
        private static void DrawPolygon(Graphics graphics, string content, RectangleF rect, Color foreground)
        {
            if (content.IsNullOrEmpty())
            {
                return;
            }
            PointF[] points = content.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(','))
                .Select(s => new PointF(rect.X + float.Parse(s[0], System.Globalization.CultureInfo.InvariantCulture), rect.Y + float.Parse(s[1], System.Globalization.CultureInfo.InvariantCulture)))
                .ToArray();
            if (points.Length < 3)
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(foreground))
            {
                graphics.FillPolygon(brush, points);
            }
        }

        private static void DrawBorder(Graphics graphics, EslTemplateItem.Border border, RectangleF rect)
        {
            if (border == null || border.BorderSize <= 0)
            {
                return;
            }
            using (Pen pen = new Pen(ToColor(border.BorderColor, Color.Black), border.BorderSize) { DashStyle = border.BorderStyle })
            {
                if (border.BorderRadius <= 0)
                {
                    graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                    return;
                }
                float diameter = Math.Min(border.BorderRadius * 2, Math.Min(rect.Width, rect.Height));
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90);
                    path.AddArc(rect.Right - diameter - 1, rect.Y, diameter, diameter, 270, 90);
                    path.AddArc(rect.Right - diameter - 1, rect.Bottom - diameter - 1, diameter, diameter, 0, 90);
                    path.AddArc(rect.X, rect.Bottom - diameter - 1, diameter, diameter, 90, 90);
                    path.CloseFigure();
                    graphics.DrawPath(pen, path);
                }
            }
        }

        /// <summary>
        /// An image from a data URL or base64 text, or from a file under the program's root; null when there is none.
        /// </summary>
        private static Image LoadImage(string source)
        {
            if (source.IsNullOrEmpty())
            {
                return null;
            }
            string base64 = source.StartsWith("data:") ? source.Substring(source.IndexOf(',') + 1) : source;
            try
            {
                byte[] bytes = Convert.FromBase64String(base64);
                return new Bitmap(new MemoryStream(bytes));
            }
            catch (FormatException)
            {
            }
            string path = Utility.Root() + source.Replace('\\', Path.DirectorySeparatorChar);
            return File.Exists(path) ? new Bitmap(path) : null;
        }

        private static string ToPngBase64(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// The label's byte string: the hex of the black plane then the red plane, one bit a pixel (the first pixel of a
        /// byte in its highest bit), each row filled to whole bytes. A dark pixel is black, a bright red one red.
        /// </summary>
        public static string ToByteString(Bitmap bitmap)
        {
            int rowBytes = (bitmap.Width + 7) / 8;
            byte[] black = new byte[rowBytes * bitmap.Height];
            byte[] red = new byte[rowBytes * bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    int index = y * rowBytes + x / 8;
                    byte bit = (byte)(0x80 >> (x % 8));
                    if (pixel.A >= 128 && pixel.R >= 128 && pixel.G < 128 && pixel.B < 128)
                    {
                        red[index] |= bit;
                    }
                    else if (pixel.A >= 128 && pixel.R < 128 && pixel.G < 128 && pixel.B < 128)
                    {
                        black[index] |= bit;
                    }
                }
            }
            StringBuilder builder = new StringBuilder((black.Length + red.Length) * 2);
            foreach (byte value in black.Concat(red))
            {
                builder.Append(value.ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
