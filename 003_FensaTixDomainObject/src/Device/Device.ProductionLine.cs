using System;
using System.Collections.Generic;
using FensaTix.Utility;
using LoggingManagers.Helper;
using Service.ViewModel;
using Action = LoggingManagers.Helper.Action;

namespace FensaTix.DomainObject.Device
{
    public partial class Device
    {
        /// <summary>
        /// The stages a unit of the device's product passes on the production line, in order (ProductFactory sets it).
        /// </summary>
        public List<Action> ProductionLineSequence { get; set; }

        /// <summary>
        /// The grade the device was given at its last test.
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// Tells the ERP (Odoo bridge) the device's stock after a production stage, with its grade: once its final QC
        /// ends the device is ready stock.
        /// </summary>
        public void DeviceStockUpdate(Action action)
        {
            ActionLogViewModel stockEvent = new ActionLogViewModel
            {
                EventDateTime = DateTime.UtcNow,
                Event = string.IsNullOrEmpty(Grade) ? action.GetEnumDescription() : action.GetEnumDescription() + " (Grade " + Grade + ")",
                Warehouse = "KL",
                Serial = Serial,
                DeviceIsDead = false,
                ReadyStock = action == Action.FinalQCEnd,
            };
            new OdooUtility().UpsertDeviceSerial(new List<ActionLogViewModel> { stockEvent });
        }
    }
}
