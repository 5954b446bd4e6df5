// Lo que la pantalla muestra: la página de arriba, sus textos (etiquetas, botones y filas de las
// listas), el pop-up abierto y las alertas pedidas.
using System.Collections;
using Android.Runtime;
using Popup = CommunityToolkit.Maui.Views.Popup;

namespace MiroLia.Example;

public static class Screen
{
    /// <summary>La página de arriba: el último modal, si no la última de la navegación.</summary>
    public static Page Current
    {
        get
        {
            var root = Application.Current?.Windows.FirstOrDefault()?.Page;
            if (root == null)
                return null;
            return root.Navigation.ModalStack.LastOrDefault()
                ?? root.Navigation.NavigationStack.LastOrDefault()
                ?? root;
        }
    }

    /// <summary>Espera a que la condición se cumpla (la app trabaja en segundo plano).</summary>
    public static bool WaitFor(Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                return false;
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>Espera a que la app se asiente: nada por correr en el hilo principal y ninguna
    /// petición en curso, durante un momento (lo que llega de una respuesta ya se pidió).</summary>
    public static bool Settle(int seconds = 10)
    {
        var quietSince = DateTime.UtcNow;
        return WaitFor(() =>
        {
            if (!AndroidHost.IsIdle)
                quietSince = DateTime.UtcNow;
            return DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(250);
        }, seconds);
    }

    /// <summary>Los textos visibles de un elemento, en orden.</summary>
    public static List<string> Texts(Element element)
    {
        var texts = new List<string>();
        Collect(element, texts);
        return texts;
    }

    static void Collect(Element element, List<string> texts)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        switch (element)
        {
            case Label label when !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString()):
                texts.Add(label.Text ?? label.FormattedText.ToString());
                break;
            case Button button when !string.IsNullOrEmpty(button.Text):
                texts.Add(button.Text);
                break;
            case ItemsView or ListView:
                Rows(element, texts);
                return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Collect(child, texts);
    }

    // Las filas de una lista: cada elemento pasa por la plantilla de la lista, como en pantalla.
    static void Rows(Element list, List<string> texts)
    {
        var (items, template) = list switch
        {
            ItemsView view => (view.ItemsSource, view.ItemTemplate),
            ListView view => (view.ItemsSource, view.ItemTemplate),
            _ => (null, null),
        };
        foreach (var item in items ?? Array.Empty<object>())
        {
            var rows = item is IEnumerable group && item is not string ? group.Cast<object>() : new[] { item };
            foreach (var row in rows)
            {
                var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(row, list) : template)?.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                {
                    texts.Add(row?.ToString());
                    continue;
                }
                view.BindingContext = row;
                texts.Add(string.Join(" | ", Texts(view)));
            }
        }
    }

    /// <summary>La página, el pop-up y las alertas como se imprimen.</summary>
    public static string Print()
    {
        // La página de la navegación y, encima, los modales abiertos.
        var root = Application.Current?.Windows.FirstOrDefault()?.Page;
        var lines = new List<string>();
        foreach (var page in new[] { root?.Navigation.NavigationStack.LastOrDefault() ?? root }.Concat(root?.Navigation.ModalStack ?? []))
        {
            lines.Add($"== {page?.GetType().Name}: {page?.Title}");
            if (page != null)
                lines.AddRange(Texts(page).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => "  " + t));
        }
        if (Popup.Current is { } popup)
        {
            lines.Add($"-- pop-up {popup.GetType().Name}");
            lines.AddRange(Texts(popup).Select(t => "  " + t));
        }
        foreach (var alert in AndroidHost.Alerts)
            lines.Add($"!! {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
        return string.Join(Environment.NewLine, lines);
    }
}
