// Stands in for the builder extensions of Maui.PDFView, Syncfusion.Maui.Core and
// Microsoft.Maui.Controls.Compatibility (not served): nothing of theirs is drawn here.
namespace Maui.PDFView
{
    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiPdfView(this MauiAppBuilder builder) => builder;
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}
