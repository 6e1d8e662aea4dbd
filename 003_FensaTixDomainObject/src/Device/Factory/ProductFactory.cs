using System;
using System.Collections.Generic;
using FensaTix.TORTELIOException;
using ProductType = VelbeMex.Enums.ProductType;
using Action = LoggingManagers.Helper.Action;

namespace FensaTix.DomainObject.Device.Factory
{
    /// <summary>
    /// Builds the device of a product type (a VelbeMex.Enums.ProductType value, as the ERP's product variants give it).
    /// </summary>
    public static class ProductFactory
    {
        /// <summary>
        /// The device with its production line: commissioned, black box (hardware) test, final QC. An unknown product
        /// type throws InvalidTypeException.
        /// </summary>
        public static Device CreateInstance(int productType)
        {
            if (!Enum.IsDefined(typeof(ProductType), productType)) throw new InvalidTypeException("Product type", productType.ToString());
            return new Device
            {
                ProductionLineSequence = new List<Action>
                {
                    Action.UnitCommissioned,
                    Action.BlackBoxTestStart,
                    Action.BlackBoxTestEnd,
                    Action.FinalQCStart,
                    Action.FinalQCEnd,
                },
            };
        }
    }
}
