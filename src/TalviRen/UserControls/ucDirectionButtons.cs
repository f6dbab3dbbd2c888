using System.Drawing;
using System.Windows.Forms;

namespace TalviRen.UserControls
{
    /// <summary>
    /// Direction pad: Up, Down, Left and Right buttons around a Stop button. Pressing one raises
    /// DirectionChanged with that direction, and releasing it raises it with None.
    /// </summary>
    public class ucDirectionButtons : UserControl
    {
        private readonly Button[] _directionButtons;
        private readonly Button _stopButton;
        private Color _buttonBackColor1 = SystemColors.Control;
        private Color _buttonBackColor2 = SystemColors.ControlLight;

        public event DirectionButtonHandler DirectionChanged;

        public ucDirectionButtons()
        {
            Size = new Size(90, 90);
            _directionButtons = new[]
            {
                AddButton(DirectionButton.Up, "N", 30, 0),
                AddButton(DirectionButton.Left, "W", 0, 30),
                AddButton(DirectionButton.Right, "E", 60, 30),
                AddButton(DirectionButton.Down, "S", 30, 60)
            };
            _stopButton = AddButton(DirectionButton.Stop, "X", 30, 30);
            ApplyColors();
        }

        /// <summary>
        /// Colour of the Up and Down buttons.
        /// </summary>
        public Color ButtonBackColor1
        {
            get { return _buttonBackColor1; }
            set { _buttonBackColor1 = value; ApplyColors(); }
        }

        /// <summary>
        /// Colour of the Left and Right buttons.
        /// </summary>
        public Color ButtonBackColor2
        {
            get { return _buttonBackColor2; }
            set { _buttonBackColor2 = value; ApplyColors(); }
        }

        public Color ButtonBackColorStop
        {
            get { return _stopButton.BackColor; }
            set { _stopButton.BackColor = value; }
        }

        private Button AddButton(DirectionButton direction, string text, int x, int y)
        {
            var button = new Button();
            button.Text = text;
            button.Tag = direction;
            button.Location = new Point(x, y);
            button.Size = new Size(30, 30);
            button.MouseDown += (sender, e) => OnDirectionChanged(direction);
            button.MouseUp += (sender, e) => OnDirectionChanged(DirectionButton.None);
            Controls.Add(button);
            return button;
        }

        private void ApplyColors()
        {
            foreach (var button in _directionButtons)
            {
                var direction = (DirectionButton)button.Tag;
                bool vertical = direction == DirectionButton.Up || direction == DirectionButton.Down;
                button.BackColor = vertical ? _buttonBackColor1 : _buttonBackColor2;
            }
        }

        private void OnDirectionChanged(DirectionButton direction)
        {
            var handler = DirectionChanged;
            if (handler != null)
            {
                handler(this, direction);
            }
        }
    }
}
