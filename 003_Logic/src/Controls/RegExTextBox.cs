using System;
using System.Windows;
using System.Windows.Controls;
using Logic.Common;
using System.Text.RegularExpressions;
using System.Linq;

namespace Logic.Controls
{
    /// <summary>
    /// TextBox that reverts any edit leaving the text out of step with a regular expression, given
    /// directly or chosen from a named set.
    /// </summary>
    public class RegExTextBox : TextBox
    {
        #region Members
        /// <summary>
        /// Holds the Regular expression for this Control instance. If non-empty it 
        /// is used when validating the contents of the text box (this.Text) to 
        /// decide whether a modification is legal.
        /// </summary>
        private string regularExpression;

        private SoldafenRegularExpressions regEx = new SoldafenRegularExpressions();

        private RegExpressionSelection selectedRegExpression;

        private string lastValidText;
        #endregion

        #region Properties
        /// <summary>
        /// Property for the regular expression.
        /// </summary>
        public string RegularExpression
        {
            get { return regularExpression; }
            set { regularExpression = value; }
        }

        /// <summary>
        /// Property for the regular expression selection.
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
        #endregion

        #region Construction / Destruction
        /// <summary>
        /// ctor
        /// </summary>
        public RegExTextBox():base()
        {
        }
        #endregion

        #region RegEx
        private void InitRegEx()
        {
            // With NONE the previous expression is kept, so choosing NONE does not clear a pattern
            // set earlier.
            if (selectedRegExpression != RegExpressionSelection.NONE)
            {
                regularExpression = regEx.GetSelectedRegularExpression(selectedRegExpression);
            }
        }
        #endregion

        #region Overrides
        
        /// <summary>
        /// This method is called when the contents of the Textbox (this.Text) changes. If the test box has 
        /// an associated regular expression that expression is tested and if a modification results in the 
        /// regular expressions not matching the orginal content of the text box is restored.
        /// </summary>
        /// <param name="e">Details about the modification that triggered this event.</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
          base.OnTextChanged(e);

          // Validation is skipped while the expression is null or empty, so the box accepts any
          // text until SelectedRegExpression or RegularExpression sets one.
          if (regularExpression != null && regularExpression != "" && !ValidateText(this.Text))
          {
              // The last accepted text is restored. Until some text has been accepted, only the
              // first change is undone: the text added at its offset is cut out again.
              // Setting Text raises this handler once more, and the reduced text is tested in
              // turn.
              string newText = lastValidText ?? this.Text.Remove(
                               e.Changes.First().Offset, 
                               e.Changes.First().AddedLength);
              
              this.Text = newText;
              // Replacing Text moves the caret, so it is put at the end rather than back at the
              // point of the edit.
              SelectionStart = Text.Length;
          }
          else
          {
              lastValidText = this.Text;
          }
        }

        /// <summary>
        /// Test whether the supplied text validates as the regular expression for this text box.
        /// </summary>
        /// <param name="text">Text to validate.</param>
        /// <returns>True if the text mathes the regular expression for this text box, false otherwise.</returns>
        private Boolean ValidateText(string text)
        {
          Boolean rTextValid = true;

          // The pattern is compiled anew on every keystroke. IsMatch succeeds on a match anywhere
          // in the text, so an unanchored pattern passes most input.
          Regex regex = new Regex(regularExpression); 
          if (!regex.IsMatch(text))
          {
            rTextValid = false;
          }

          return rTextValid;
        }
        
        #endregion //Overrides
    }
}
