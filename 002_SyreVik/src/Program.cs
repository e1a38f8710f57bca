/*
 * Configures and starts the web host on port 5000, registering the controllers and the database
 * and code-generation services as singletons.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using SyreVik.Services;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls("http://0.0.0.0:5000");
        builder.Services.AddControllers();
        builder.Services.AddSingleton<DatabaseService>();
        builder.Services.AddSingleton<CodeGenerationService>();

        var app = builder.Build();
        app.MapControllers();
        
        // No controller injects CodeGenerationService, so it is resolved here to build the
        // singleton before the app runs. Building it starts its code-rotation loop.
        app.Services.GetService(typeof(CodeGenerationService));
        
        app.Run();
    }
}
