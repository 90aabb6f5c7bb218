/*
 * A text box that exposes a hint text property and a read-only HasText flag, and that can reject
 * typed input which does not match a regular expression. A callback on the Text property
 * recomputes HasText, so styles can hide the hint once text is entered. The filter is set either
 * directly through RegularExpression or by choosing a RegExpressionSelection, which fetches the
 * pattern from SoldafenRegularExpressions. Each text change is then checked against the pattern,
 * and if the result fails, the characters inserted by the first change are removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using Logic.Common;

namespace Logic.Controls
{
    public class InfoTextBox : TextBox
    {
        
        #region Public Data Members

        //constants
        public static readonly DependencyProperty InfoTextProperty;
        /// <summary>
        /// The key lets only this class set HasText; outside code sees HasTextProperty as
        /// read-only.
        /// </summary>
        public static readonly DependencyPropertyKey HasTextPropertyKey;
        public static readonly DependencyProperty HasTextProperty;

        #endregion

        SoldafenRegularExpressions regEx = new SoldafenRegularExpressions();
        /// <summary>
        /// A null or empty pattern turns input filtering off.
        /// </summary>
        string regularExpression = null;

         /// <summary>
        /// Get the current regular expresiion
        /// </summary>
        public string RegularExpression
        {
            get { return regularExpression; }
            set { regularExpression = value; }
        }


        RegExpressionSelection selectedRegExpression = RegExpressionSelection.Undefined;

        /// <summary>
        /// Gets or sets the selected regular expression
        /// </summary>
        public RegExpressionSelection SelectedRegExpression
        {
            get { return selectedRegExpression; }
            set
            {
                selectedRegExpression = value;
                InitRegEx();
            }
        }
        
        /// <summary>
        /// Samples the selected regular expression
        /// </summary>
        private void InitRegEx()
        {
            // Setting Undefined leaves the current pattern in place rather than clearing it.
            if (selectedRegExpression != RegExpressionSelection.Undefined)
            {
                // re-initialize the global regular expression
                regularExpression=regEx.GetSelectedRegularExpression(selectedRegExpression);
            }
        }


        #region Constructor and static initialization

        public InfoTextBox()
        {
        }

        /// <summary>
        /// Initializes static members of the <see cref="InfoTextBox"/> class.
        /// </summary>
        static InfoTextBox()
        {
            InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(InfoTextBox), new UIPropertyMetadata(string.Empty));
            HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(InfoTextBox), new UIPropertyMetadata(false));
            HasTextProperty = HasTextPropertyKey.DependencyProperty;
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoTextBox), new FrameworkPropertyMetadata(typeof(InfoTextBox)));
            // Overriding the Text metadata attaches TextPropertyChanged, which keeps HasText in
            // step with the text.
            TextProperty.OverrideMetadata(typeof(InfoTextBox), new FrameworkPropertyMetadata(new PropertyChangedCallback(TextPropertyChanged))
         );
        }

        #endregion
        /// <summary>
        /// Texts the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            InfoTextBox textBox = sender as InfoTextBox;
            bool hasText = textBox.Text.Length > 0;
            // The read-only value is written only when it actually flips.
            if (hasText != textBox.HasText)
            {
                textBox.SetValue(HasTextPropertyKey, hasText);
            }
        }

        #region Property info

        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
        }

        #endregion

        /// <summary>
        /// Called when [text changed].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {

            base.OnTextChanged(e);
            if (regularExpression != null && regularExpression != "")
            {
                if (!ValidateText(this.Text))
                {
                    // Only the characters inserted by the first change are removed. Example with
                    // the Number pattern ^[0-9]*$: the text is "12", and typing "a" at offset 2
                    // gives "12a", which fails. Remove(2, 1) restores "12". Assigning Text raises
                    // this method again, and "12" then passes.
                    string strText = this.Text.Remove(e.Changes.First().Offset, e.Changes.First().AddedLength);
                    this.Text = strText;
                    // The caret goes to the end of the text, not back to where the rejected input
                    // was typed.
                    this.SelectionStart = this.Text.Length;
                }
            }

        }

        /// <summary>
        /// Validates the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        private bool ValidateText(string text)
        {
            bool isValid = true;
            // The whole text must match, not just the new characters, and a new Regex is built on
            // every check.
            Regex regex = new Regex(regularExpression);
                if (!regex.IsMatch(text))
                {
                    isValid = false;
                }
            return isValid;
        }
    }
}
