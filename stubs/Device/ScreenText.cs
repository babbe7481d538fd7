// Stand-in for the Android device's screen (not available here): what the phone shows, as text. The page
// (the last modal page, else the navigation's current page) with its title and title bar (NavigationPage's
// TitleView), its visible elements with their bound texts, lists with one line a row (each row made from the
// ItemTemplate with its item; then its images and image-only buttons and the colour it is painted with), the open popup (PopupNavigation), the open dialogs (Acr.UserDialogs and
// Page.DisplayAlert), the toasts since the last action and the loading text while it is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZenraDor.Services;

namespace ZenraDor.Device
{
    /// <summary>
    /// The screen of the phone as text.
    /// </summary>
    public static class ScreenText
    {
        #region Render
        /// <summary>
        /// The whole screen; toasts shown since dtSince.
        /// </summary>
        public static string Render(DateTime dtSince)
        {
            var sb = new StringBuilder();
            var page = Screen.VisiblePage;
            if (page == null)
            {
                sb.AppendLine("(no page)");
            }
            else
            {
                sb.AppendLine("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : ": " + page.Title));
                var titleView = NavigationPage.GetTitleView(page);
                if (titleView != null && titleView.IsVisible && Join(titleView).Length > 0)
                    sb.AppendLine("title bar: " + Join(titleView));
                AppendElements(sb, page, string.Empty);
            }

            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                sb.AppendLine("popup " + popup.GetType().Name + (string.IsNullOrEmpty(popup.Title) ? string.Empty : ": " + popup.Title));
                AppendElements(sb, popup, "  ");
            }

            var dialogs = UserDialogs.Instance as UserDialogsImpl;
            foreach (var alert in Alerts.Pending)
                sb.AppendLine("alert \"" + alert.Title + "\": " + alert.Message + Buttons(alert.Accept, alert.Cancel));
            if (dialogs != null)
            {
                foreach (var dialog in dialogs.Dialogs)
                    sb.AppendLine(DialogLine(dialog));
                foreach (var toast in dialogs.Toasts.Where(t => t.ShownAt >= dtSince))
                    sb.AppendLine("toast" + ColorName(toast.BackgroundColor) + ": " + toast.Text);
                if (dialogs.IsLoading)
                    sb.AppendLine("loading: " + dialogs.LoadingText);
            }
            return sb.ToString();
        }

        static void AppendElements(StringBuilder sb, Element root, string sIndent)
        {
            foreach (var element in Children(root))
                AppendElement(sb, element, sIndent);
        }

        static void AppendElement(StringBuilder sb, Element element, string sIndent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            var sName = string.IsNullOrEmpty(element.StyleId) ? string.Empty : " " + element.StyleId;
            var sDisabled = element is VisualElement v && !v.IsEnabled ? " [disabled]" : string.Empty;
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        sb.AppendLine(sIndent + "label" + sName + ": " + label.Text);
                    return;
                case Entry entry:
                    sb.AppendLine(sIndent + "entry" + sName + ": " + EntryText(entry) + sDisabled);
                    return;
                case InputView input:
                    sb.AppendLine(sIndent + "editor" + sName + ": " + EntryText(input) + sDisabled);
                    return;
                case Button button:
                    sb.AppendLine(sIndent + "button" + sName + ": " + (button.Text ?? "(" + FileOf(button.ImageSource) + ")") + sDisabled);
                    return;
                case ImageButton imageButton:
                    sb.AppendLine(sIndent + "image-button" + sName + ": (" + FileOf(imageButton.Source) + ")" + sDisabled);
                    return;
                case CheckBox checkBox:
                    sb.AppendLine(sIndent + "checkbox" + sName + ": " + (checkBox.IsChecked ? "[x]" : "[ ]") + sDisabled);
                    return;
                case Picker picker:
                    sb.AppendLine(sIndent + "picker" + sName + ": " + picker.Title + " = "
                                  + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")
                                  + " {" + string.Join(", ", picker.Items) + "}" + sDisabled);
                    return;
                case ListView _:
                case ItemsView _:
                    var rows = Rows(element);
                    sb.AppendLine(sIndent + "list" + sName + ": " + rows.Count + " rows");
                    for (int i = 0; i < rows.Count; i++)
                        sb.AppendLine(sIndent + "  [" + i + "] " + RowText(rows[i]));
                    return;
            }

            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var sText = element is Image image ? "(" + FileOf(image.Source) + ")" : Join(element);
                sb.AppendLine(sIndent + "tap" + sName + ": " + sText);
                return;
            }
            AppendElements(sb, element, sIndent);
        }
        #endregion

        #region Tree
        /// <summary>
        /// The element and its visible descendants, in the order shown (list rows too).
        /// </summary>
        public static IEnumerable<Element> Walk(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return root;
            foreach (var child in Children(root))
                foreach (var e in Walk(child))
                    yield return e;
        }

        /// <summary>
        /// The children shown inside an element: content, layout children, list rows (not the title bar).
        /// </summary>
        static IEnumerable<Element> Children(Element element)
        {
            if (element is ListView || element is ItemsView)
                return Rows(element);
            var titleView = element is Page ? NavigationPage.GetTitleView(element) : null;
            return element.LogicalChildren.Where(c => (c is VisualElement || c is Cell) && c != titleView);
        }

        /// <summary>
        /// The rows of a list, one a item, made from its ItemTemplate.
        /// </summary>
        public static List<Element> Rows(Element list)
        {
            if (list is ListView listView)
                return listView.TemplatedItems.Select(c => c is ViewCell cell ? (Element)cell.View : c).Where(r => r != null).ToList();
            return ((ItemsView)list).TemplatedItems.Cast<Element>().ToList();
        }

        /// <summary>
        /// The texts of a row, as one line.
        /// </summary>
        public static string RowText(Element row)
        {
            return Join(row, true)
                + string.Concat(Walk(row).Where(e => e is Button b && string.IsNullOrEmpty(b.Text) || e is ImageButton || e is Image && !string.IsNullOrEmpty(ImageOf(e))).Select(e => " (" + ImageOf(e) + ")"))
                + RowColor(row);
        }

        /// <summary>
        /// The image file of a button, image button or image, or null.
        /// </summary>
        public static string ImageOf(Element element)
        {
            switch (element)
            {
                case Button button: return button.ImageSource == null ? null : FileOf(button.ImageSource);
                case ImageButton imageButton: return imageButton.Source == null ? null : FileOf(imageButton.Source);
                case Image image: return image.Source == null ? null : FileOf(image.Source);
                default: return null;
            }
        }

        /// <summary>
        /// The colour a row is painted with (its background, else the start of its gradient, else the colour of the
        /// one layout that fills it), or nothing.
        /// </summary>
        static string RowColor(Element row)
        {
            var color = (row as VisualElement)?.BackgroundColor ?? Color.Default;
            if (color.IsDefault)
                color = row.GetType().GetProperty("StartGradientColor")?.GetValue(row) as Color? ?? Color.Default;
            if (color.IsDefault && row is Layout && row.LogicalChildren.Count == 1 && row.LogicalChildren[0] is Layout)
                return RowColor(row.LogicalChildren[0]);
            if (color.IsDefault)
                return string.Empty;
            return ColorName(color);
        }

        /// <summary>
        /// The text an element shows itself (label, button, entry), or null.
        /// </summary>
        public static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text;
                case Button button: return button.Text;
                case InputView input: return input.Text;
                default: return null;
            }
        }
        #endregion

        #region Texts
        static string Join(Element root, bool badges = false)
        {
            return string.Join(" | ", Walk(root).Select(e => e is CheckBox c ? (c.IsChecked ? "[x]" : "[ ]") : TextOf(e) + (badges ? BadgeColors(e) : string.Empty)).Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// The colours of a badge (a button showing a text on a gradient): its text colour on its background, or nothing.
        /// </summary>
        static string BadgeColors(Element element)
        {
            var background = element.GetType().GetProperty("StartGradientColors")?.GetValue(element) as Color? ?? Color.Default;
            if (!(element is Button button) || string.IsNullOrEmpty(button.Text) || background.IsDefault)
                return string.Empty;
            return " (" + ColorName(button.TextColor).Trim(' ', '(', ')') + " on " + ColorName(background).Trim(' ', '(', ')') + ")";
        }

        static string EntryText(InputView input)
        {
            if (string.IsNullOrEmpty(input.Text))
                return "(" + input.Placeholder + ")";
            return input is Entry entry && entry.IsPassword ? new string('*', input.Text.Length) : input.Text;
        }

        static string FileOf(ImageSource source)
        {
            return (source as FileImageSource)?.File ?? "image";
        }

        static string Buttons(params string[] buttons)
        {
            return string.Concat(buttons.Where(b => b != null).Select(b => " [" + b + "]"));
        }

        static string DialogLine(OpenDialog dialog)
        {
            var sb = new StringBuilder("dialog " + dialog.Kind.ToString().ToLowerInvariant());
            if (!string.IsNullOrEmpty(dialog.Title))
                sb.Append(" \"" + dialog.Title + "\"");
            sb.Append(": " + dialog.Message);
            if (dialog.Kind == DialogKind.Prompt)
                sb.Append(" text: " + (string.IsNullOrEmpty(dialog.Text) ? "(" + dialog.Placeholder + ")" : dialog.Text));
            if (dialog.Kind == DialogKind.Login)
                sb.Append(" (" + dialog.Placeholder + ") (" + dialog.PasswordPlaceholder + ")");
            sb.Append(Buttons(dialog.Choices.ToArray()));
            sb.Append(Buttons(dialog.DestructiveText, dialog.Kind == DialogKind.ActionSheet ? null : dialog.OkText, dialog.CancelText));
            return sb.ToString();
        }

        /// <summary>
        /// A colour of the screen, in a word as a toast's.
        /// </summary>
        static string ColorName(Color color)
        {
            return ColorName(System.Drawing.Color.FromArgb((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255)));
        }

        /// <summary>
        /// The colour of a toast in a word: red (error), orange (warning), green (success).
        /// </summary>
        static string ColorName(System.Drawing.Color? color)
        {
            if (color == null)
                return string.Empty;
            var c = color.Value;
            if (c.G > c.R && c.G > c.B)
                return " (green)";
            if (c.R > 200 && c.G >= 120 && c.G <= 200 && c.B < 120)
                return " (orange)";
            if (c.R > 200 && c.G < 120)
                return " (red)";
            return " (#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") + ")";
        }
        #endregion
    }
}
