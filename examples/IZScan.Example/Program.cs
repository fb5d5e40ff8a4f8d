/*
 * Runs the program from a folder given as first argument or the current one: it prepares logging
 * and the settings file there, prints some settings, writes them back, then shows a window whose
 * elliptical Scan button logs each click.
 */
using System;
using System.Windows.Forms;

namespace IZScan
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";

            // The constructor sets the folder the static log calls use, so it comes first.
            new LogFiles(folder);
            LogFiles.CreatNewLogFile();

            Config.LoadFile(folder + "/IZScan.ini");
            Console.WriteLine("COM port:    " + Config.COM);
            Console.WriteLine("Scan length: " + Config.ScanLength_mm + " mm = " + Config.ScanLength_steps + " steps");
            Console.WriteLine("Scan speed:  " + Config.ScanSpeed);
            Config.SaveFile();

            Form form = new Form();
            form.Text = "IZScan";
            ElipseButton button = new ElipseButton();
            button.Text = "Scan";
            button.BackColor = System.Drawing.Color.SteelBlue;
            button.SetBounds(40, 40, 200, 100);
            button.Click += (sender, e) => LogFiles.SaveLogFile("Scan button clicked", 2);
            form.Controls.Add(button);
            Application.Run(form);
        }
    }
}
