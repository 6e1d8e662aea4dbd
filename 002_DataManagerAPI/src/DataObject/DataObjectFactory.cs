/*
 * Maps an exact, case-sensitive metric code to a new data object. Any other code, including
 * "HC01", throws ApplicationException naming that code.
 */
using System;

namespace DataManagerAPI.DataObject
{
    public class DataObjectFactory
    {
        public static DataObjectInterface DataObjectSelector(string code)
        {

            return code switch
            {
                "hc01" => new HC01(),
                "hc02" => new HC02(),
                "pl01" => new PL01(),
                "pl02" => new PL02(),
                "fc01_1" => new FC01_1(),
                "fc02_1" => new FC02_1(),
                "powerboardal" => new PowerBoardAL(),
                "cameraboardal" => new CameraBoardAL(),
                _ => throw new ApplicationException(string.Format("MetricCode '{0}' not supported", code)),
            };
        }
    }
}
