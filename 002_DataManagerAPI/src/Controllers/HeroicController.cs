/*
 * Builds a sorted list of knowledge-base articles from a WordPress site through the WordPressPCL
 * client. GetClient signs in with JWT against a host address read through Utility.
 * GetHeroicArticleList then loads the category table once and pages through public articles, then
 * private ones. Each article becomes an ArticleList row with a product code, visibility label,
 * joined category IDs and names, title and link. A paging loop ends only when the client throws a
 * WPException, such as the error for a page beyond the last, and an invalid token yields an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DataManagerAPI.Databases.CDRdb;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using Database;
using Microsoft.AspNetCore.Mvc;
using WordPressPCL;
using WordPressPCL.Models;

namespace DataManagerAPI.Controllers
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class HeroicController : ControllerBase
    {
        public HeroicController()
        {
        }

        /// <summary>
        /// Creates a new client and requests a new token on every call; the base URL comes from the
        /// HeroicKnowledgeBaseUrl setting looked up by Utility, with wp/v2/ as the route prefix.
        /// </summary>
        static async Task<WordPressClient> GetClient()
        {
            var client = new WordPressClient(Helpers.Utility.GetThisServerDataManagerHostAddress("HeroicKnowledgeBaseUrl"), "wp/v2/");
            client.AuthMethod = WordPressPCL.Models.AuthMethod.JWT;
            // The token is kept on the client and checked by IsValidJWToken before any data
            // request is made.
            await client.RequestJWToken("<WP_USERNAME>", "<WP_PASSWORD>");
            return client;
        }

        /// <summary>
        /// Whole-word match of a short code: the code is regex-escaped and wrapped in \b
        /// boundaries, so "mm" matches in "mm guides" but not in "summer". Callers pass an already
        /// lowercased name.
        /// </summary>
        private static bool HasCode(string name, string code)
        {
            return Regex.IsMatch(name, @"\b" + Regex.Escape(code) + @"\b");
        }

        [HttpGet]
        public async Task<List<DataManagerAPI.ViewModels.ArticleList>> GetHeroicArticleList()
        {
            List<CategoryRawData> categoryList = new List<CategoryRawData>();
            List<ArticleRawData> publicArticleList = new List<ArticleRawData>();
            List<ArticleRawData> privateArticleList = new List<ArticleRawData>();
            List<ArticleList> articleList = new List<ArticleList>();

            bool publicLastPage = false;
            int publicPageCount = 1;

            bool privateLastPage = false;
            int privatePageCount = 1;

            // If token validation fails the whole block is skipped and the still-empty list is
            // returned.
            var client = await GetClient();
            if (await client.IsValidJWToken())
            {
                // Fetched once with per_page=100 and used as the ID-to-name lookup for both the
                // public and the private pass.
                categoryList = await client.CustomRequest.Get<List<CategoryRawData>>("/wp/v2/ht-kb-category/?per_page=100", true, true);

                // Each pass requests the next 100 articles; publicPageCount starts at 1 and rises
                // only after a page is processed without a WPException.
                while (publicLastPage == false)
                {
                    try
                    {
                        publicArticleList = await client.CustomRequest.Get<List<ArticleRawData>>("/wp/v2/ht-kb?per_page=100&page=" + publicPageCount.ToString(), true, true);

                        foreach (ArticleRawData data in publicArticleList)
                        {
                            String postType = "Public";
                            String postTitle = data.title.rendered;
                            // Articles from the public listing whose content is password-protected
                            // are labelled Protected; all others keep Public.
                            if (data.content.isProtected)
                            {
                                postType = "Protected";
                            }
                            else
                            {
                                postType = "Public";
                            }

                            int[] categoryIdList = data.ht_kb_category;
                            string categoryId = "";
                            string categoryName = "";
                            string product = "";
                            // Category IDs are joined with ", " in the order the article lists
                            // them, so [12, 7] gives "12, 7"; names follow the same order, but
                            // only the first ID decides the product code.
                            if (categoryIdList.Length > 0)
                            {
                                for (int i = 0; i < categoryIdList.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        categoryId += categoryIdList[i].ToString();
                                    }
                                    else
                                    {
                                        categoryId += ", " + categoryIdList[i].ToString();
                                    }

                                    // Linear scan of the category table for each ID; an ID that
                                    // matches no entry adds no name, and for the first ID it
                                    // leaves product as an empty string.
                                    foreach (CategoryRawData category in categoryList)
                                    {
                                        if (category.id == categoryIdList[i])
                                        {
                                            if (i == 0)
                                            {
                                                categoryName += category.name;
                                                // The lowercase name is tested against each
                                                // product's keywords in this order and the first hit
                                                // wins, so a name matching two products gets the
                                                // earlier code; names matching none fall back to the
                                                // Office code.
                                                if (category.name.ToLower().Contains("fensatix") || category.name.ToLower().Contains("tortelio"))
                                                {
                                                    product = "TORTELIO";
                                                }
                                                else if (category.name.ToLower().Contains("magic mirror") || HasCode(category.name.ToLower(), "mm"))
                                                {
                                                    product = "MM";
                                                }
                                                else if (category.name.ToLower().Contains("labelnest") || HasCode(category.name.ToLower(), "ln"))
                                                {
                                                    product = "LN";
                                                }
                                                else if (category.name.ToLower().Contains("nurseryweb") || HasCode(category.name.ToLower(), "nw"))
                                                {
                                                    product = "NW";
                                                }
                                                else if (category.name.ToLower().Contains("nurserycam") || HasCode(category.name.ToLower(), "nc"))
                                                {
                                                    product = "NC";
                                                }
                                                else
                                                {
                                                    product = "Office";
                                                }
                                            }
                                            else
                                            {
                                                categoryName += ", " + category.name;
                                            }
                                        }
                                    }
                                }
                            }

                            // Every article is added even with no categories, in which case ID,
                            // name and product are all empty strings.
                            articleList.Add(new ArticleList(product,postType,categoryId,categoryName,postTitle, data.link));
                        }
                        publicPageCount++;
                    }
                    catch (WordPressPCL.Models.Exceptions.WPException e)
                    {
                        var wpex = e; // WPException with WordPress Error Code and Message.
                        publicLastPage = true;
                    }
                }

                // Same paging for private articles via status=private; it runs after the public
                // loop and reuses the same client and category table.
                while (privateLastPage == false)
                {
                    try
                    {
                        privateArticleList = await client.CustomRequest.Get<List<ArticleRawData>>("/wp/v2/ht-kb?status=private&per_page=100&page=" + privatePageCount.ToString(), true, true);

                        foreach (ArticleRawData data in privateArticleList)
                        {
                            // Private articles are always labelled Private; the protected-content
                            // check is not applied in this pass.
                            String postType = "Private";
                            String postTitle = data.title.rendered;
                            int[] categoryIdList = data.ht_kb_category;
                            string categoryId = "";
                            string categoryName = "";
                            string product = "";
                            if (categoryIdList.Length > 0)
                            {
                                for (int i = 0; i < categoryIdList.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        categoryId += categoryIdList[i].ToString();
                                    }
                                    else
                                    {
                                        categoryId += ", " + categoryIdList[i].ToString();
                                    }

                                    foreach (CategoryRawData category in categoryList)
                                    {
                                        if (category.id == categoryIdList[i])
                                        {
                                            if (i == 0)
                                            {
                                                categoryName += category.name;
                                                // Same product-code rules as the public pass; a
                                                // change to one chain must be mirrored in the other
                                                // to keep codes consistent between the two passes.
                                                if (category.name.ToLower().Contains("fensatix") || category.name.ToLower().Contains("tortelio"))
                                                {
                                                    product = "TORTELIO";
                                                }
                                                else if (category.name.ToLower().Contains("magic mirror") || HasCode(category.name.ToLower(), "mm"))
                                                {
                                                    product = "MM";
                                                }
                                                else if (category.name.ToLower().Contains("labelnest") || HasCode(category.name.ToLower(), "ln"))
                                                {
                                                    product = "LN";
                                                }
                                                else if (category.name.ToLower().Contains("nurseryweb") || HasCode(category.name.ToLower(), "nw"))
                                                {
                                                    product = "NW";
                                                }
                                                else if (category.name.ToLower().Contains("nurserycam") || HasCode(category.name.ToLower(), "nc"))
                                                {
                                                    product = "NC";
                                                }
                                                else
                                                {
                                                    product = "Office";
                                                }
                                            }
                                            else
                                            {
                                                categoryName += ", " + category.name;
                                            }
                                        }
                                    }
                                }
                            }

                            articleList.Add(new ArticleList(product,postType, categoryId, categoryName, postTitle, data.link));
                        }

                        privatePageCount++;
                    }
                    catch (WordPressPCL.Models.Exceptions.WPException e)
                    {
                        var wpex = e; // WPException with WordPress Error Code and Message.
                        privateLastPage = true;
                    }
                }
            }
            // Public and private rows are merged and sorted by CategoryName, then ArticleName, so
            // rows from the two passes interleave in the result.
            return articleList.OrderBy(x => x.CategoryName).ThenBy(x => x.ArticleName).ToList();
        }
    }
}
