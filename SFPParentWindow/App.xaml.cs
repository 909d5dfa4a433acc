using System.Windows;

namespace SFPParentWindow
{
    /// <summary>
    /// The application: starts the ParentSFP window.
    /// </summary>
    public partial class App : Application
    {
    }
}
