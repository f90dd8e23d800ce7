using System.Windows.Controls;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// A page of the setup wizard. The wizard asks the page whether it may go on to the next one.
    /// </summary>
    public class BaseWizardPanel : UserControl
    {
        /// <summary>
        /// True when the page's input is complete; a page that needs input overrides this and
        /// tells the user what is missing.
        /// </summary>
        public virtual bool IsCanProceed()
        {
            return true;
        }
    }
}
