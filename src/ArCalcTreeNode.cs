/*
 * Defines a tree node type with serialization support that adds nothing to MultiSelTreeNode beyond
 * its two constructors.
 */
namespace ArCalcDotNetDll
{
  using System;
  using utilUIDotNet.Controls.Basic;

  [Serializable]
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
