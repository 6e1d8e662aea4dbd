/*
 * Records a user name, page name and time; DateTime is non-nullable, so it reads DateTime.MinValue
 * if never set.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    
    public partial class UserCpis {
        public long Id { get; set; }
        public System.DateTime DateTime { get; set; }
        public string UserName { get; set; }
        public string PageName { get; set; }
    }
}
