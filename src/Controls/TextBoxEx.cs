/*
 * Cleans typed text: after every change it strips each character listed in ForbiddenChars and, if
 * only whitespace is left, puts DefaultText in its place. Writing Text back raises TextChanged
 * again, and that second pass normally finds nothing to change, so the repetition stops.
 * DefaultText and ForbiddenChars are plain properties that raise PropertyChanged only when the
 * value actually differs.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Tumbleweed.Controls
{
    internal class TextBoxEx : TextBox
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string defaultText = string.Empty;
        public string DefaultText
        {
            get => defaultText;
            set
            {
                if (defaultText != value)
                {
                    defaultText = value;
                    NotifyPropertyChanged(nameof(DefaultText));
                }
            }
        }

        private string forbiddenChars = string.Empty;
        public string ForbiddenChars
        {
            get => forbiddenChars;
            set
            {
                if (forbiddenChars != value)
                {
                    forbiddenChars = value;
                    NotifyPropertyChanged(nameof(ForbiddenChars));
                }
            }
        }

        public TextBoxEx()
        {
            TextChanged += TextChangedEventHandler;
        }

        private void TextChangedEventHandler(object sender, TextChangedEventArgs args)
        {
            string s = Text;
            int j;
            // Отбрасываются недоступные символы.
            while ((j = s.IndexOfAny(ForbiddenChars.ToCharArray())) >= 0)
            {
                // An empty ForbiddenChars makes IndexOfAny return -1, so nothing is removed; each
                // pass drops the leftmost remaining forbidden character.
                s = s.Remove(j, 1);
            }

            // Если строка пустая, то возвращается конструктивное имя по умолчанию.
            if (s.Trim() == string.Empty)
            {
                s = DefaultText;
            }

            // Only a changed text is put back; the caret stays where the user typed, less the
            // characters dropped, or goes to the end of the default text.
            if (Text != s)
            {
                // Example: ForbiddenChars is "/" and a single "/" is typed into an empty box, so s
                // becomes DefaultText, say "Doc". Then caretIndex = max(0, 1 - (1 - 3)) = 3, which
                // fits within the new length.
                int caretIndex = Math.Max(0, CaretIndex - (Text.Length - s.Length));
                Text = s;
                CaretIndex = Math.Min(caretIndex, s.Length);
            }

            args.Handled = true;
        }
    }
}
