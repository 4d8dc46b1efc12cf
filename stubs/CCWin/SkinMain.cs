// Stand-in for the skin library's SkinMain form, which no package registry serves. It draws no
// skin: it is a plain Form, and MessageBoxEx uses only what Form already has.
using System.Windows.Forms;

namespace CCWin
{
    public class SkinMain : Form
    {
    }
}
