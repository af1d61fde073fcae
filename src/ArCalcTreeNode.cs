namespace ArCalcDotNetDll
{
  using utilUIDotNet.Controls.Basic;

  public class ArCalcTreeNode : MultiSelTreeNode
  {
    public ArCalcTreeNode()
      : base()
    {
    }
    public ArCalcTreeNode( string sText)
      : base( sText)
    {
    }
  }
}
