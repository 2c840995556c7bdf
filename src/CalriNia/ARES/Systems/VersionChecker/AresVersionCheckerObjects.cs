/*
 * Holds the serializable version data for ARES products. IsNewVersionAvailable first picks the
 * product entry that matches IsarType and stores it in ProductVariant. It then compares that
 * entry's version string with LocalVersion. Call it before GetUpdatedVersionId, which reads the
 * stored ProductVariant.
 */
using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.ARES.Systems.VersionChecker
{
    [System.Serializable]
    public class AresVersionDataBase
    {
        public const string SPACE = "ARES";
        public const string SPACE_PRO = "ARESPro";
        public const string SPACE_CLOUD = "ARESCloud";

        public AresProduct[] AresProduct;
        public AresProduct ProductVariant;
        public CalnoDex.IsarUsageType IsarType;
        public string LocalVersion;

        public bool IsNewVersionAvailable()
        {
            if (AresProduct == null) return false;
            GetProductByIsarType();
            // A plain string inequality, so any difference counts as a new version, even an older
            // remote version or "1.2" against "1.2.0".
            return ProductVariant.ProductVersion != LocalVersion;
        }

        private void GetProductByIsarType()
        {
            // Standard and any unlisted usage type both select the ARES entry.
            var productType = SPACE;
            switch (IsarType)
            {
                case CalnoDex.IsarUsageType.Standard:
                    productType = SPACE;
                    break;
                case CalnoDex.IsarUsageType.Pro:
                    productType = SPACE_PRO;
                    break;
                case CalnoDex.IsarUsageType.Cloud:
                    productType = SPACE_CLOUD;
                    break;
                default:
                    productType = SPACE;
                    break;
            }
            // Enumerable.First throws InvalidOperationException when no entry's ProductType equals
            // the chosen string. The match is exact and case-sensitive.
            ProductVariant = System.Linq.Enumerable.First(AresProduct, x => x.ProductType.Equals(productType));
        }

        public string GetUpdatedVersionId()
        {
            // Returns an empty string until IsNewVersionAvailable has selected a variant.
            if(ProductVariant != null)
            {
                return ProductVariant.ProductVersion;
            }
            return "";
        }

    }

    [System.Serializable]
    public class AresProduct
    {
        public string ProductVersion;
        public string ProductType;
    }
}
