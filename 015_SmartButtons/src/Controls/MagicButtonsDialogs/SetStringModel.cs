/*
 * Holds one editable entry of a SetString block: the text to place at a row and column, plus an
 * item number. Each setter stores its value and raises PropertyChanged with the property name, so
 * views bound to the entries reflect edits. SetStringBlockUC reads Row, Column and StringItem when
 * it builds its output; Itemnumber is not read there.
 */
using System.ComponentModel;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public class SetStringModel : INotifyPropertyChanged
    {
        private int _itemnumber;
        private string _StringItem;
        private int _row;
        private int _column;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on every set, even when the value has not changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public int Itemnumber
        {
            get
            {
                return _itemnumber;
            }
            set
            {
                _itemnumber = value;
                OnPropertyChanged("Itemnumber");
            }
        }

        public string StringItem
        {
            get { return _StringItem; }
            set
            {
                _StringItem = value;
                OnPropertyChanged("StringItem");
            }
        }

        public int Row
        {
            get { return _row; }
            set
            {
                _row = value;
                OnPropertyChanged("Row");
            }
        }

        public int Column
        {
            get { return _column; }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }
    }
}
