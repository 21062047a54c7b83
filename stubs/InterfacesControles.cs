// Stand-in for the HMI runtime (InterfacesControles): placing a control on a screen,
// and the screen's mailbox through which the controls exchange news.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace InterfacesControles
{
   public delegate void EventObjectChanged(INews news);

   /// <summary>Placement d'un contrôle par l'écran</summary>
   public interface IPropertyControl
   {
      string GetPosXControl();
      string GetPosYControl();
      string GetLargeurControl();
      string GetHauteurControl();
      Control GetControl();
      void SetLocationControl(Point p);
      void SetWidthControl(int valeur);
      void SetHeightControl(int valeur);
   }

   /// <summary>News publiée dans la boîte aux lettres de l'écran</summary>
   public interface INews
   {
      string getName();
      event EventObjectChanged UpdateNews;
   }

   /// <summary>Ecran qui possède une boîte aux lettres</summary>
   public interface IEchangesControles
   {
      ClassNewsBoxEcran GetMailBox();
   }

   /// <summary>Boîte aux lettres de l'écran : relaie l'UpdateNews de chaque news reçue</summary>
   public class ClassNewsBoxEcran
   {
      public List<INews> NewsList = new List<INews>();

      public event EventObjectChanged UpdateNews;

      public INews GetNews(string name)
      {
         return NewsList.Find(news => news.getName() == name);
      }

      public void AddNews(INews news)
      {
         NewsList.Add(news);
         news.UpdateNews += updated => UpdateNews?.Invoke(updated);
      }
   }
}
