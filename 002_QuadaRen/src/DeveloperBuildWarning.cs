/*
 * Shows a developer-build database warning at most once per process, using a static flag that the
 * first call sets and later calls check.
 */
using System.Windows.Forms;
using System.Web.Security;

namespace QuadaRen
{
    class DeveloperBuildWarning
    {
        static internal void ShowOnce()
        {

            if (!warningShown)
            {
                // The flag is set before the modal box is shown, so a call made while it is still
                // open shows nothing.
                warningShown = true;

                MessageBox.Show("Unregistered developer build of Example Vendor Software does not update the database " +
                    " TimeToThinkAccess still uses updated information but that information would be erased.");
            }

        }

        static bool warningShown;
    }
}
