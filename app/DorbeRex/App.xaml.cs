using System.Windows;

namespace DorbeRex
{
    /// <summary>
    /// The DorbeRex application.
    /// </summary>
    public partial class App : Application
    {
    }
}
