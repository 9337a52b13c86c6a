/*
 * ASP.NET Core startup class that picks error-handling middleware by environment and then mounts
 * the ServiceStack application host, handing it the app configuration as its settings source.
 */
#region Using

using Funq;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Logging;
using ServiceStack.Logging.Log4Net;
using ServiceStack.Text;
using ValvoRo;
using log4net;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using ServiceStack.Caching;
using System.Collections.Concurrent;

#endregion

namespace RenvoNix.Network.PowerStreamWebAPI
{
    public class PowerStreamWebAPI
    {
        public PowerStreamWebAPI(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Development shows detailed exception pages. Any other environment re-executes failed
            // requests against the /Home/Error path instead.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
            }

            // Added after the exception middleware, so exceptions thrown inside ServiceStack
            // propagate back through it.
            app.UseServiceStack(new PowerStreamWebAPIHost
            {
                AppSettings = new NetCoreAppSettings(Configuration)
            });
        }
    }
}
