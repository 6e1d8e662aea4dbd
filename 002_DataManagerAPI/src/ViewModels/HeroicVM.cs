namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// One knowledge-base article as listed: product, post type (Public, Protected, Private), its categories and link.
    /// </summary>
    public class ArticleList
    {
        public ArticleList(string product, string postType, string categoryId, string categoryName, string articleName, string articleLink)
        {
            Product = product;
            PostType = postType;
            CategoryId = categoryId;
            CategoryName = categoryName;
            ArticleName = articleName;
            ArticleLink = articleLink;
        }

        public string Product { get; set; }
        public string PostType { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string ArticleName { get; set; }
        public string ArticleLink { get; set; }
    }

    /// <summary>
    /// The fields read from a WordPress ht-kb article.
    /// </summary>
    public class ArticleRawData
    {
        public RenderedText title { get; set; }
        public ArticleContent content { get; set; }
        public int[] ht_kb_category { get; set; }
        public string link { get; set; }
    }

    public class RenderedText
    {
        public string rendered { get; set; }
    }

    /// <summary>
    /// An article's content; "protected" is true for a password-protected article.
    /// </summary>
    public class ArticleContent
    {
        public string rendered { get; set; }

        [Newtonsoft.Json.JsonProperty("protected")]
        public bool isProtected { get; set; }
    }

    /// <summary>
    /// The fields read from a WordPress ht-kb-category term.
    /// </summary>
    public class CategoryRawData
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
