/*
 * Carries one product's ID, as listed in XMLConfiguration.ProductToAdd.
 */
namespace OfficeToolPlus.Libraries.Office.XML
{
    public class ProductData
    {
        public string ProductID { get; set; }
    }
}
