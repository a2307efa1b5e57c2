using System.ComponentModel;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A package row of the subject lists. IsPresent is the user's tick (isEditPresent the tick
    /// of a saved blueprint being edited); StateIcon follows them.
    /// </summary>
    public class PackageMasterModel : INotifyPropertyChanged
    {
        public package_master packageMaster { get; set; }
        public string ItemIndex { get; set; }
        public double size { get; set; }
        public bool IsDownloadVisible { get; set; }
        public bool isEnableChekcBox { get; set; }

        bool _isPresent, _isEditPresent;
        public bool IsPresent
        {
            get { return _isPresent; }
            set { _isPresent = value; OnPropertyChanged(nameof(StateIcon)); }
        }

        public bool isEditPresent
        {
            get { return _isEditPresent; }
            set { _isEditPresent = value; OnPropertyChanged(nameof(StateIcon)); }
        }

        public string StateIcon
        {
            get { return IsPresent || isEditPresent ? "ic_check.png" : "ic_check_box.png"; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
