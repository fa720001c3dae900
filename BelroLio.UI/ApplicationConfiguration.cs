/*
 * Turns on visual styles and GDI-based text rendering before any window is created.
 */
using System.Windows.Forms;
namespace BelroLio.UI
{
    static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
