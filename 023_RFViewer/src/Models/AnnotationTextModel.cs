/*
 * Holds a text annotation's content and font settings, seeded from the application's saved
 * settings when it is constructed. Each settable property stores its value and raises a change
 * notification through DoPropertyChanged. The decoration flags are kept in a field and exposed
 * only as a computed TextDecorationCollection. Editing copies every attribute into a
 * TextAnnotationAttributesModel and shows it in a modal TextAnnotationAttributesWindow, writing
 * the values back only when the dialog is not cancelled.
 */
using System;
using System.Linq.Expressions;
using System.Xaml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using RFViewer.Properties;

namespace RFViewer.Models
{
    public class AnnotationTextModel : AnnotationItemModel
    {
        private string fontFamily;
        private double fontSize;
        private string text;
        private FontWeight fontWeight;
        private FontStyle fontStyle;
        /// <summary>
        /// Kept as a raw flags value and never set through a property, so changes to it raise no
        /// notification on their own; see OnEdit.
        /// </summary>
        private FontDecorations fontDecorations;

        #region Public Constructors

        public AnnotationTextModel()
        {

            this.FontSize = Settings.Default.FontSize;
            this.FontFamily = Settings.Default.FontFamily;
            // A blank saved style or weight falls back to the struct's default value instead of
            // passing an empty string to the converter.
            this.FontStyle = string.IsNullOrWhiteSpace(Settings.Default.FontStyle) ? new FontStyle() : (FontStyle) new FontStyleConverter().ConvertFrom(Settings.Default.FontStyle);
            this.FontWeight = string.IsNullOrWhiteSpace(Settings.Default.FontWeight) ? new FontWeight() : (FontWeight)new FontWeightConverter().ConvertFrom(Settings.Default.FontWeight);
            // The parse result is ignored: if the saved text is not a valid FontDecorations name,
            // TryParse leaves the field at the enum's zero value.
            Enum.TryParse(Settings.Default.FontDecoration, out fontDecorations);
        }

        #endregion Public Constructors

        #region Public Properties

        public string Text
        {
            get { return this.text; }
            set { this.text = value; this.DoPropertyChanged(() => Text); }
        }

        public double FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; this.DoPropertyChanged(() => FontSize); }
        }

        public string FontFamily
        {
            get { return this.fontFamily; }
            set { this.fontFamily = value; this.DoPropertyChanged(() => FontFamily); }
        }

        public FontWeight FontWeight
        {
            get { return this.fontWeight; }
            set { this.fontWeight = value; this.DoPropertyChanged(() => FontWeight); }
        }

        public FontStyle FontStyle
        {
            get { return this.fontStyle; }
            set { this.fontStyle = value; this.DoPropertyChanged(() => FontStyle); }
        }

        /// <summary>
        /// Rebuilt from the flags on every read and has no setter, so bindings refresh only when a
        /// change is raised for it explicitly.
        /// </summary>
        public TextDecorationCollection Decorations
        {
            get
            {
                return TextAnnotationAttributesModel.GetDecorations(this.fontDecorations);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override bool OnEdit()
        {
            base.OnEdit();

            // The dialog edits this copy rather than the annotation itself, so a cancelled dialog
            // leaves every property untouched.
            var model = new TextAnnotationAttributesModel
            {
                Color = this.Color,
                FontFamily = this.FontFamily,
                FontSize = this.FontSize,
                FontWeight = this.FontWeight,
                FontStyle = this.FontStyle,
                FontDecorations = this.fontDecorations,
                Text = this.Text,
            };
            // Only a false dialog result aborts the edit and reports no change to the caller.
            if (new TextAnnotationAttributesWindow { DataContext =  model, Owner = this.TryGetWindow() }.ShowDialog() == false)
            {
                return false;
            }
           
            this.Text = model.Text;
            this.FontFamily = model.FontFamily;
            this.FontSize = model.FontSize;
            this.Color = model.Color;
            this.FontWeight = model.FontWeight;
            this.FontStyle = model.FontStyle;
            this.fontDecorations = model.FontDecorations;
            // Needed because the field assignment above raises nothing, and Decorations is derived
            // from that field.
            this.DoPropertyChanged(() => this.Decorations);
            return true;
        }

        #endregion Protected Methods

  
        public override bool CanEdit
        {
            get { return true; }
        }
    }
}
