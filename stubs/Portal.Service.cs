// Replacement for the portal's page DTO (VALRELIO.Portal.Service), a product of the maker's that can't be had here.
namespace VALRELIO.Portal.Service
{
    public class PageInfo
    {
        public string BizFullCode { get; set; }

        public string PageCode { get; set; }

        public string PageDescription { get; set; }

        public string PageName { get; set; }

        public string Url { get; set; }
    }
}
