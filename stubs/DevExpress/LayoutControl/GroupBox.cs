// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>A captioned frame around one piece of content: the plain WPF group box (Header, Content).</summary>
    public class GroupBox : System.Windows.Controls.GroupBox
    {
    }
}
