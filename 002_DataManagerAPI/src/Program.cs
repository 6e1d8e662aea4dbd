using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace DataManagerAPI
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// The program serves on http://localhost:8900, the address its own code calls for its sign-in.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Startup>().UseUrls("http://localhost:8900"));
        }
    }
}
