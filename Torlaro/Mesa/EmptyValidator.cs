/*
 * Marks empty text boxes with a warning icon. EmptyValidator keeps a list of TextPictureBoxPair,
 * each pairing a TextBox with a hidden 16x16 icon placed just to its right. Parent must be set
 * before Add, because Add puts the icon into Parent's controls. Validate hides every icon, then
 * shows one beside each box whose text is empty or only whitespace, and reports whether all boxes
 * had text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Mesa
{
    public class TextPictureBoxPair
    {
        private PictureBox _pictureBox;
        private TextBox _textBox;

        public TextPictureBoxPair(TextBox textBox)
        {
            _textBox = textBox;
            _pictureBox = CreatePictureBox(_textBox);
        }

        private PictureBox CreatePictureBox(TextBox reference)
        {
            PictureBox pictureBox = new PictureBox() { Visible = false, Size = new Size(16, 16), Image = Mesa.Properties.Resources.Validation };
            // The position is computed once from the box's current bounds, 5 pixels past its right
            // edge and 2 pixels down. For example, a box at (10, 20) that is 100 wide puts the
            // icon at (115, 22); moving the box later does not move the icon.
            pictureBox.Location = new Point(reference.Location.X + reference.Width + 5, reference.Location.Y + 2);


            return pictureBox;
        }


        public TextBox TextBox
        {
            get { return _textBox; }
        }
        public PictureBox PictureBox
        {
            get { return _pictureBox; }
        }

        public void ShowWarning(bool onOff)
        {
            _pictureBox.Visible = onOff;
        }
    }

    public class EmptyValidator
    {
        private Control _parent;
        private List<TextPictureBoxPair> _list = new List<TextPictureBoxPair>();
        /// <summary>
        /// When false, Validate still returns the result but shows no icons.
        /// </summary>
        private bool _displayWarning = true;

        public EmptyValidator()
        {
        }


        public void Add(TextBox textBox)
        {
            TextPictureBoxPair pair = new TextPictureBoxPair(textBox);
            _parent.Controls.Add(pair.PictureBox);

            _list.Add(pair);

        }
        public Control Parent
        {
            set
            {
                _parent = value;
            }
            get
            {
                return _parent;
            }

        }
        public bool DisplayWarning
        {
            set
            {
                _displayWarning = value;
            }
            get
            {
                return _displayWarning;
            }
        }

        public bool Validate()
        {
            // Clearing first removes icons from boxes that have been filled since the last call.
            Reset();
            bool IsValid = true;
            for (int i = 0; i < _list.Count; i++)
            {
                TextPictureBoxPair pair = _list[i];
                // Whitespace-only text counts as empty. The loop does not stop at the first
                // failure, so every empty box gets marked.
                if (pair.TextBox.Text.Trim().Length == 0)
                {
                    if (_displayWarning)
                    {
                        pair.ShowWarning(true);
                    }
                    IsValid = false;

                }
            }

            return IsValid;
        }

        /// <summary>
        /// Boxes are matched by reference and only the first matching pair is changed; returns
        /// false if the box was never added.
        /// </summary>
        public bool ShowWarning(TextBox textBox, bool onOff)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                TextPictureBoxPair pair = _list[i];
                if (pair.TextBox == textBox)
                {
                    pair.ShowWarning(onOff);

                    return true;

                }
            }

            return false;

        }

        public void Reset()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                _list[i].ShowWarning(false);

            }
        }
    }

}
