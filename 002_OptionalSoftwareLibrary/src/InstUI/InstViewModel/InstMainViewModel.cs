using System.Collections.Generic;
using System.IO;
using System.Reflection;
using InstUI.ViewModel;

namespace InstUI.InstViewModel
{
    /// <summary>
    /// The install view of a self-extracting package: RunInstallationViewModel creates it when
    /// instview\Resource.dat lies beside the executable, and it holds that file's strings in the
    /// wizard's language.
    /// </summary>
    public class InstMainViewModel : NotificationObject
    {
        public Dictionary<string, string> Resource { get; private set; }

        public InstMainViewModel()
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "instview", "Resource.dat");
            Resource = new LangResourceProvider(path, MainViewModel.SelectedParam.langID, null).GetResource();
        }
    }
}
