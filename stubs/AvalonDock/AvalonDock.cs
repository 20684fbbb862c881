// Stand-in for the AvalonDock docking library, with only the members the dashboard uses. These are
// plain WPF elements that hold their content and properties so the window lays out: panes are tab
// controls, contents are their tabs, and nothing floats, docks by dragging or draws a theme.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
        /// <summary>
        /// The contents of every document pane below the manager.
        /// </summary>
        public IEnumerable<DocumentContent> Documents
        {
            get { return Panes<DocumentPane>(this).SelectMany(p => p.Items.OfType<DocumentContent>()).ToList(); }
        }

        /// <summary>
        /// Writes the titles of the open documents, in a plain XML file.
        /// </summary>
        public void SaveLayout(string fileName)
        {
            new XElement("Layout", Documents.Select(d => new XElement("Document", new XAttribute("Title", d.Title ?? "")))).Save(fileName);
        }

        /// <summary>
        /// Closes the documents that the saved layout does not name.
        /// </summary>
        public void RestoreLayout(string fileName)
        {
            var open = XElement.Load(fileName).Elements("Document").Select(e => (string)e.Attribute("Title")).ToList();
            foreach (DocumentContent document in Documents.Where(d => !open.Contains(d.Title ?? "")))
                ((ItemsControl)document.Parent).Items.Remove(document);
        }

        internal static IEnumerable<T> Panes<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject element = child as DependencyObject;
                if (element == null)
                    continue;
                if (element is T)
                    yield return (T)element;
                foreach (T pane in Panes<T>(element))
                    yield return pane;
            }
        }
    }

    public class ResizingPanel : StackPanel
    {
    }

    public class DocumentPane : TabControl
    {
    }

    public class DockablePane : TabControl
    {
    }

    /// <summary>
    /// A tab whose header shows its Title.
    /// </summary>
    public class ManagedContent : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(ManagedContent),
            new PropertyMetadata(null, (d, e) => ((ManagedContent)d).Header = e.NewValue));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public void Activate()
        {
            IsSelected = true;
        }
    }

    public class DocumentContent : ManagedContent
    {
        /// <summary>
        /// Docks this content into the manager's first document pane, once.
        /// </summary>
        public void Show(DockingManager manager)
        {
            if (Parent == null)
                DockingManager.Panes<DocumentPane>(manager).First().Items.Add(this);
        }
    }

    public class DockableContent : ManagedContent
    {
    }

    /// <summary>
    /// Keeps the theme and colours it is given; nothing is drawn with them.
    /// </summary>
    public static class ThemeFactory
    {
        private static object theme;
        private static Color colors;

        public static void ChangeTheme(System.Uri themeResource)
        {
            theme = themeResource;
        }

        public static void ChangeTheme(string themeName)
        {
            theme = themeName;
        }

        public static void ChangeColors(Color color)
        {
            colors = color;
        }
    }
}
