/*
 * Abstract base for every wizard page. It keeps the shared Step and ties the page's Visibility to
 * that step's counter. It holds left-menu styling and the step counts MainViewModel uses to jump
 * between pages. Virtual hooks and Can* queries let each page take part in navigation; all default
 * to allowing it. MainViewModel calls InitPage on entry and ExitPage before Next. It calls
 * VisibilityChange on every page after installation, and VisibilityJudge to skip pages that do not
 * apply.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows;


namespace InstUI.ViewModel
{
    public abstract class PageViewModelBase : NotificationObject
    {
        /// <summary>
        /// ステップ情報
        /// </summary>
        public Step step;

        /// <summary>
        /// 表示の可否
        /// </summary>
        protected Visibility _visibility;
        /// <summary>
        /// How far Next and Back move from this page; both default to 1. Example: NextStepCount 2
        /// at index 3 lands on index 5.
        /// </summary>
        private int _nextStepCount = 1;
        private int _previousStepCount = 1;

        /// <summary>
        /// チェックマークの表示の可否(左メニュー)
        /// </summary>
        protected Visibility _icon = Visibility.Hidden;

        /// <summary>
        /// 変更の可不可（左メニュー）
        /// </summary>
        private SolidColorBrush _backColor = new SolidColorBrush(Colors.Transparent);
        private SolidColorBrush _textColor = new SolidColorBrush(Color.FromArgb(255, 85, 142, 220));
        private double _fontSize = 12;

        /// <summary>
        /// 変更の可否
        /// </summary>
        protected bool _bCloseEnable = true;

        public PageViewModelBase(Step step)
        {
            this.step = step;
            // Counts this page into its step, so a step with three pages starts at 3.
            this.Visibility = Visibility.Visible;
        }

        public int NextStepCount
        {
            get
            {
                return this._nextStepCount;
            }
            set
            {
                this._nextStepCount = value;
            }
        }

        public int PreviousStepCount
        {
            get
            {
                return this._previousStepCount;
            }
            set
            {
                this._previousStepCount = value;
            }
        }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            // Every assignment adjusts the shared counter, even when the value is unchanged.
            // Hidden and Collapsed both decrement, so assigning Collapsed twice lowers the count
            // by two.
            set
            {
                _visibility = value;
                if (value == Visibility.Visible)
                {
                    step.VisibilityCount++;
                }
                else
                {
                    step.VisibilityCount--;
                }
                RaisePropertyChanged("Visibility");
            }
        }

        public Visibility IconVisibility
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                RaisePropertyChanged("IconVisibility");
            }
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

        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                _fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }


        /// <summary>
        /// Changes the existing brushes' colours in place, so no BackColor or TextColor
        /// notification is raised.
        /// </summary>
        public void SetColor(Color newTextColor, Color newBackColor)
        {
            this.TextColor.Color = newTextColor;
            this.BackColor.Color = newBackColor;
        }

        /// <summary>
        /// Called each time the page becomes current, receiving the SettingFolder paths from
        /// InstUI.ini.
        /// </summary>
        public virtual void InitPage(Dictionary<string, string> settingPath)
        {
        }

        public virtual void ExitPage(Dictionary<string, string> settingPath)
        {
        }

        public virtual void SilentPage(Dictionary<string, string> settingPath)
        {
        }

        /// <summary>
        /// Pages override this to update their Visibility from the user's selections.
        /// </summary>
        public virtual void VisibilityChange(UiInfoLib.UiSelectedParameter selectedParam)
        {
        }

        /// <summary>
        /// By default, a page applies only while Visible. Hidden and Collapsed both return false,
        /// and navigation steps over such pages.
        /// </summary>
        public virtual bool VisibilityJudge(UiInfoLib.UiSelectedParameter selectedParam)
        {
            var visible = true;

            if (this.Visibility == Visibility.Visible)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }

            return visible;
        }

        /// <summary>
        /// Read-only here; subclasses change it through the protected field, which defaults to
        /// true.
        /// </summary>
        public bool CloseEnable
        {
            get
            {
                return _bCloseEnable ;
            }
        }

        /// <summary>
        /// Drives whether the Next command is enabled.
        /// </summary>
        public virtual bool CanNext()
        {
            return true;
        }

        public virtual bool CanPrevious()
        {
            return true;
        }

        public virtual bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Checked after ExitPage has run. Returning false keeps the user on this page.
        /// </summary>
        public virtual bool CanNavigateNext()
        {
           return true;
        }

    }
}
