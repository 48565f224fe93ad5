/*
 * Holds an editable set of a text annotation's colour, font and text. It also turns the
 * FontDecorations flags into the TextDecorationCollection that WPF draws.
 */
using System.Windows;
using System.Windows.Media;
using Fax.XamlTools;

namespace RFViewer.Models
{
    /// <summary>Model of the <see cref="TextAnnotationAttributesWindow"/>: a copy of a text annotation's text and font.</summary>
    public class TextAnnotationAttributesModel : ModelBase
    {
        /// <summary>
        /// These are plain auto-properties, so setting one raises no change notification.
        /// </summary>
        public Color Color { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontDecorations FontDecorations { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Each flag is tested on its own, so both flags give both decorations and no flag gives an
        /// empty collection. A new collection is built on every call.
        /// </summary>
        public static TextDecorationCollection GetDecorations(FontDecorations decorations)
        {
            var collection = new TextDecorationCollection();
            if ((decorations & FontDecorations.Strikethrough) != 0) collection.Add(TextDecorations.Strikethrough);
            if ((decorations & FontDecorations.Underline) != 0) collection.Add(TextDecorations.Underline);
            return collection;
        }
    }
}
