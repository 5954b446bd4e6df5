/*
 * Loads an HTML page embedded in the assembly, fills its URL placeholder from
 * GeneralSetting.botMakerUrl, and shows it in the web view.
 */
using System.IO;
using System.Reflection;
using MiroLia.Services;

namespace MiroLia.Views;

public partial class BotMakerPage : ContentView
{
	public BotMakerPage()
	{
		InitializeComponent();
        // Runs without being awaited, so the constructor returns before the HTML is set.
        LoadHtmlFromResources();
    }

    private async void  LoadHtmlFromResources()
    {
        try
        {
            string htmlPath = "Resources.BotMaker.botmaker.html";
            string htmlContent = await LoadHtmlFile(htmlPath);
            // Replace substitutes every occurrence of the placeholder.
            htmlContent = htmlContent.Replace("{{BotMaker_Url}}", GeneralSetting.botMakerUrl );
            botmakerWebView.Source = new HtmlWebViewSource { Html = htmlContent };


        }
        catch (Exception)
        {

            
        }
        
    }

    private async Task<string> LoadHtmlFile(string resourcePath)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // The resource name is the assembly name, a dot, then the path with slashes turned into
        // dots.
        var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + resourcePath.Replace("/", "."));

        using var reader = new StreamReader(stream);
        return await reader.ReadToEndAsync();
    }
}
