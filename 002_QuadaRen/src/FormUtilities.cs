/*
 * Shrinks a form's width and height to the primary display's working area when they exceed it, but
 * never below the form's MinimumSize.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
    public class FormUtilities
    {
        public static void FitToScreen(Form form)
        {
            if (form.Width > SystemInformation.WorkingArea.Width)
                form.Width = Math.Max(form.MinimumSize.Width, SystemInformation.WorkingArea.Width);
            if (form.Height > SystemInformation.WorkingArea.Height)
                form.Height = Math.Max(form.MinimumSize.Height, SystemInformation.WorkingArea.Height);
        }
    }
}
