/*
 * Step is one entry of the wizard's left menu, shared by the pages built with it. It carries a
 * resource id plus text colour, background opacity, font weight and visibility, and raises change
 * notifications for each so the menu redraws. Its visibility follows a counter of how many of its
 * pages are visible.
 */
using System.Windows.Media;
using System.Windows;

namespace InstUI.ViewModel
{
    public class Step : NotificationObject
    {
        /// <summary>
        /// 表示言語に依存しない情報を決めるためのstring
        /// 上位クラスで指定する
        /// </summary>
        private string _resID;
        public string ResID { get { return _resID; } }

        private int _visibilityCount = 0;
        /// <summary>
        /// Visible is the enum's zero value, so this field starts as Visible until VisibilityCount
        /// is first assigned.
        /// </summary>
        private Visibility _visibility;
        private double _backOpacity;

        private SolidColorBrush _backColor = new SolidColorBrush(Colors.Transparent);
        private SolidColorBrush _textColor = new SolidColorBrush(Colors.White);
        private FontWeight _textWeight = FontWeights.Normal;

        public Step(string ResID)
        {
            _resID = ResID;
        }

        public SolidColorBrush BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
                RaisePropertyChanged("BackColor");
            }
        }

        public SolidColorBrush TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                RaisePropertyChanged("TextColor");
            }
        }

        public FontWeight TextWeight
        {
            get
            {
                return _textWeight;
            }
            set
            {
                _textWeight = value;
                RaisePropertyChanged("TextWeight");
            }
        }

        /// <summary>
        /// Changes the Color of the existing text brush instead of replacing it, so no TextColor
        /// notification is raised. Only BackOpacity notifies.
        /// </summary>
        public void SetColor(Color newTextColor, double newOpacity)
        {
            this.TextColor.Color = newTextColor;
            this.BackOpacity = newOpacity;
        }

        /// <summary>
        /// Counts the visible pages sharing this step. Zero or less collapses the menu entry; one
        /// or more shows it. Example: with three pages, hiding one leaves 2, and the entry is
        /// shown. Hiding all three gives 0, and it collapses.
        /// </summary>
        public int VisibilityCount
        {
            get
            {
                return _visibilityCount;
            }
            set
            {
                _visibilityCount = value;

                if (this.VisibilityCount <= 0)
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else if (this.VisibilityCount > 0)
                {
                    this.Visibility = Visibility.Visible;
                }
            }
        }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        public double BackOpacity
        {
            get
            {
                return _backOpacity;
            }
            set
            {
                _backOpacity = value;
                RaisePropertyChanged("BackOpacity");
            }
        }
    }
}
