/*
 * Provides a multi-select tree view that turns on the native double-buffer extended style when it
 * is constructed, by sending the tree-view style message to its own handle.
 */
namespace ArCalcDotNetDll
{
  using ArCalcCost;
  using System;
  using utilUIDotNet.Controls.Basic;

  public class ArCalcTreeView : MultiSelTreeView
  {
    private const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
    private const int TVS_EX_DOUBLEBUFFER = 0x0004;

    public ArCalcTreeView()
      : base()
    {
      // The flag is passed both as the mask and as the value, so only double buffering is switched
      // on and other extended styles are left as they are.
      ArCalcWin32.SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
    }
  }
}
