using System;
using System.Windows.Forms;
using Milavik.Ihmp;

namespace Jalberex.Ihmp.Example
{
   /// <summary>
   /// Fait la part de l'hôte : une fenêtre qui tient l'écran chargé depuis le fichier écran
   /// </summary>
   public static class Program
   {
      [STAThread]
      public static void Main(string[] args)
      {
         Application.Run(BuildForm(args[0]));
      }

      public static Form BuildForm(string screenFile)
      {
         Form form = new Form();
         form.Text = "LibraryDataControls - " + screenFile;
         form.ClientSize = new System.Drawing.Size(640, 400);
         IhmpScreen screen = new IhmpScreen();
         screen.Dock = DockStyle.Fill;
         form.Controls.Add(screen);
         screen.LoadScreen(screenFile);
         return form;
      }
   }
}
