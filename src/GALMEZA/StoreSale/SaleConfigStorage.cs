/*
 * The sale configs as the file SaleConfig.txt holds them: {"Configs":[{"SKU":..,"StartTime":..,"EndTime":..}]}.
 */
using System;

namespace GALMEZA.StoreSale
{
    [Serializable]
    public class SaleConfigStorage
    {
        public SaleConfig[] Configs;
    }
}
