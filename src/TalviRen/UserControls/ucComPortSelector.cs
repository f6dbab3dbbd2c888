using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalviRen.UserControls
{
    /// <summary>
    /// Serial port picker: an editable drop-down of this machine's ports, whose text is the
    /// selected port (so a name that is not listed can be typed), and a button that refreshes the
    /// list.
    /// </summary>
    public class ucComPortSelector : UserControl
    {
        private readonly ComboBox _comboBoxPorts;
        private readonly Button _buttonRefresh;

        public ucComPortSelector()
        {
            _comboBoxPorts = new ComboBox();
            _comboBoxPorts.DropDownStyle = ComboBoxStyle.DropDown;
            _comboBoxPorts.Location = new Point(0, 0);
            _comboBoxPorts.Width = 80;

            _buttonRefresh = new Button();
            _buttonRefresh.Text = "...";
            _buttonRefresh.Location = new Point(84, 0);
            _buttonRefresh.Size = new Size(30, 23);
            _buttonRefresh.Click += (sender, e) => RefreshPorts();

            Controls.Add(_comboBoxPorts);
            Controls.Add(_buttonRefresh);
            RefreshPorts();
        }

        public string SelectedPort
        {
            get { return _comboBoxPorts.Text; }
            set { _comboBoxPorts.Text = value; }
        }

        public Color ButtonBackColor
        {
            get { return _buttonRefresh.BackColor; }
            set { _buttonRefresh.BackColor = value; }
        }

        public FlatStyle ButtonFlatStyle
        {
            get { return _buttonRefresh.FlatStyle; }
            set { _buttonRefresh.FlatStyle = value; }
        }

        /// <summary>
        /// Lists the ports again, keeping the selected text.
        /// </summary>
        public void RefreshPorts()
        {
            string selected = SelectedPort;
            _comboBoxPorts.Items.Clear();
            _comboBoxPorts.Items.AddRange(Serial.Mono.SerialPort.GetPortNames());
            SelectedPort = selected;
        }
    }
}
