/*
 * Represents a hit on one legend box item, identified by its index. A click command toggles that
 * item's expanded state and reports the chart as changed. It offers no command menu (-1 with an
 * empty title), a null title and context, and a link whose URL is a no-op script.
 */
using System;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using ApplicationException = System.ApplicationException;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;


namespace ChartFX.WinForms
{
   internal sealed class
   LegendBoxHitElement : IHitTestElement, ICommandContext
   {
      Chart chart; // график
      int   itemIndex;

      public LegendBoxHitElement( Chart chart, int itemIndex )
      {
         this.chart = chart;
         this.itemIndex = itemIndex;
      }
      //--------------------------------
      int ICommandContext.GetCommandMenu( out string title )
      {
         title = string.Empty;
         return -1;
      }
      //--------------------------------
      void
      ICommandContext.OnCommandEvent( object sender, CommandsEventArgs command, ref bool changed )
      {
         // Only click notifications act; every other notification leaves changed untouched.
         if( ((int) command.nNotify) == ((int)CommandEventNotify.Click) )
         {
            chart.LegendBox.ToggleItemExpandedAt( this.itemIndex );
            changed = true;
         }
      }
      //--------------------------------
      string IHotSpot.ID
      {
         get
         {
            // The invariant culture keeps the index digits culture-independent, so item 4 always
            // gives "R,4".
            return string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", 'R', this.itemIndex );
         }
      }
      //--------------------------------
      ILink IHotSpot.Link
      {
         get
         {
            Link l_link = new Link();
            // A fresh Link is created on every read.
            l_link.Url = "javascript:void(0);";
            return l_link;
         }
      }
      //--------------------------------
      string IHotSpot.Title
      {
         get { return null; }
      }
      //--------------------------------
      HitType IHitTestElement.HitType
      {
         get { return HitType.LegendBox; }
      }
      //--------------------------------
      object IHitTestElement.Context
      {
         get { return null; }
      }
      //--------------------------------
   }
}
