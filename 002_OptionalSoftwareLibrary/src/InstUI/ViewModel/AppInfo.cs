/*
 * Holds one selectable entry for binding: name, description, check state and feature key, raising
 * a change notice when any of the first three is set.
 */
namespace InstUI.ViewModel
{
    public class AppInfo : NotificationObject
    {
        public bool Protect;
        public int Parameter;
        private string _name;
        private bool _ischecked;
        private string _description;

        public string DisplayName
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("DisplayName");
            }
        }

        public bool IsChecked
        {
            get { return _ischecked; }
            set
            {
                // While Protect is true the stored value is kept, yet the notice still fires, so a
                // bound checkbox re-reads the old value and reverts.
                if (!Protect)
                {
                    _ischecked = value;
                }
                this.RaisePropertyChanged("IsChecked");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        public string FeatureKey { get; set; }
    }
}
