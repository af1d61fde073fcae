using ArCalcCost;
using utilUIDotNet.utilUI;
using CutilDotNet.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace ArCalcDotNetDll
{
  public partial class ArCalcListView : ListView
  {
    private IContainer components = null;

    private ImageList m_imageList;

    private Boolean m_noSort = false;

    public Boolean NoSort
    {
      get { return m_noSort; }
      set { m_noSort = value; }
    }

    protected override void Dispose( bool disposing)
    {
      if( disposing )
      {
        if( components != null )
          components.Dispose();
      }
      base.Dispose( disposing);
    }

    public void InitControl()
    {
      DoubleBuffered = true;
      this.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
      this.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_imageList.ColorDepth = ColorDepth.Depth8Bit;
      this.HideSelection = false;
      this.LargeImageList = this.m_imageList;
      this.ShowItemToolTips = true;
      this.SmallImageList = this.m_imageList;
      this.View = System.Windows.Forms.View.Details;

      IntPtr extStyle = ArCalcWin32.SendMessage( Handle, ArCalcWin32.LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, IntPtr.Zero);

      extStyle = (IntPtr)((int)extStyle | ArCalcWin32.LVS_EX_DOUBLEBUFFER | ArCalcWin32.LVS_EX_SUBITEMIMAGES | ArCalcWin32.LVS_EX_FULLROWSELECT | ArCalcWin32.LVS_EX_TRACKSELECT | ArCalcWin32.LVS_EX_AUTOAUTOARRANGE);

      ArCalcWin32.SendMessage( Handle, ArCalcWin32.LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, extStyle);

    }

    //
    // Zusammenfassung:
    //   Retrieves the index of the next item that has the specified relationship to
    //   the specified item.
    //
    // Parameter:
    //   relationship:
    //     An System.Windows.Forms.ListViewItem.SearchDirectionHint that specifies the
    //     direction of the search.
    //
    //   ItemIndex:
    //     The zero-based index of the item to begin the search with.
    //
    // Liefert:
    //      If successful, the index of the next matching item; otherwise, -1.
    //
    public new Int32 FindNearestItem( SearchDirectionHint relationship, Int32 ItemIndex)
    {
      return this.FindNearestItem( relationship, this.Items[ItemIndex].Position.X, this.Items[ItemIndex].Position.Y);
    }

    public new Int32 FindNearestItem( SearchDirectionHint dir, Int32 x, Int32 y)
    {
      switch( dir)
      {
        case SearchDirectionHint.Left:
          return FindNearestItemFrom( x, y, -1f, 0f, 0);
        case SearchDirectionHint.Up:
          return FindNearestItemFrom( x, y, 0f, -1f, 0);
        case SearchDirectionHint.Right:
          return FindNearestItemFrom( x, y, 1f, 0f, 0);
        case SearchDirectionHint.Down:
          return FindNearestItemFrom( x, y, 0f, 1f, 0);
        default:
          throw new InvalidEnumArgumentException("dir", (int) dir, typeof (SearchDirectionHint));
      }
    }

    private Int32 FindNearestItemFrom( int x, int y, float dirX, float dirY, int startPos)
    {
      int index = -1;
      int minDistance = -1;
      for( int i = startPos; i < this.Items.Count; i++)
      {
        Point location = this.Items[i].Bounds.Location;
        if( ((this.Items[i].Bounds.Width > 0) && (this.Items[i].Bounds.Height > 0)) && (((dirX >= 0f) || (location.X < x)) && ((dirX <= 0f) || (location.X > x))) && (((dirY >= 0f) || (location.Y < y)) && ((dirY <= 0f) || (location.Y > y))))
        {
          int distance = this.DistanceTo( location, x, y);
          if( (minDistance == -1) || (distance < minDistance))
          {
            index = i;
            minDistance = distance;
          }
        }
      }
      return index;
    }

    private int DistanceTo(Point p, int x, int y) 
    {
      int xDiff = p.X - x;
      int yDiff = p.Y - y;
      return (int)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
  }
  }
}
