/*
 * Loads the module configuration JSON and exposes either the whole object or only its
 * DataManagerJwt section. Both members read Config.json on every call. They use a fixed local
 * folder when Utility.IsLocalDebug() is true, and Utility.RetailCamModulesConfigDirPath()
 * otherwise. Any exception during loading is caught, and the member returns null.
 */
using System;
using DataManagerAPI.Helpers;
using Microsoft.Extensions.Configuration;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Databases
{
    public class Config
    {

        /// <summary>
        /// Returns null when the file yields no object or loading throws. Otherwise it returns the
        /// DataManagerJwt value, which can itself be null.
        /// </summary>
        public static JwtTokenObject GetJwtToken()
        {
            JwtTokenObject jwtTokenMdmFfc = null;

            try
            {


                var initDbConfig = new RetailCamModuleConfigVM();
                var convertObj = new Utility.ConvertFileContentToObjects<RetailCamModuleConfigVM>();

                if(Utility.IsLocalDebug())
                {
                    initDbConfig = convertObj.MapContentToObject(@"C:\RetailCamModulesConfig\Config.json");
                }
                else
                {
                    //Load path
                    initDbConfig = convertObj.MapContentToObject(Utility.RetailCamModulesConfigDirPath() + "Config.json");

                }

                if (initDbConfig != null)
                {
                    jwtTokenMdmFfc = new JwtTokenObject();
                    jwtTokenMdmFfc = initDbConfig.DataManagerJwt;



                }



            }
            catch(Exception ex)
            {
                
            }

            
            return jwtTokenMdmFfc;

        }

        /// <summary>
        /// A property with no caching: each get re-reads and re-parses the file. Repeated use pays
        /// that cost every time but also picks up edits to the file.
        /// </summary>
        public static RetailCamModuleConfigVM GetConfigurationObject
        {
            get
            {
                RetailCamModuleConfigVM retVal = null;

                try
                {
                    var initDbConfig = new RetailCamModuleConfigVM();
                    var convertObj = new Utility.ConvertFileContentToObjects<RetailCamModuleConfigVM>();

                    if (Utility.IsLocalDebug())
                    {
                        initDbConfig = convertObj.MapContentToObject(@"C:\RetailCamModulesConfig\Config.json");
                    }
                    else
                    {
                        //Load path
                        initDbConfig = convertObj.MapContentToObject(Utility.RetailCamModulesConfigDirPath() + "Config.json");

                    }

                    if (initDbConfig != null)
                    {


                        retVal = initDbConfig;


                    }



                }
                catch (Exception ex)
                {

                }


                return retVal;

            }
        }






    }
}
