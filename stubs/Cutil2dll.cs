// Stand-in for the maker's library Cutil2dll (system information, the cost norm of the database).
// No licence is rebuilt: the editions BIM2COST and BIMCONNECT are not installed here.
namespace Cutil2dll
{
  public static class SystemUtil
  {
    public static bool IsBim2Cost()
    {
      return false;
    }

    public static bool IsBimConnect()
    {
      return false;
    }
  }

  /// <summary>
  /// Kostennorm der Datenbank
  /// </summary>
  public class Norm
  {
    public Norm(int id, string name)
    {
      Id = id;
      Name = name;
    }

    public int Id { get; private set; }

    public string Name { get; private set; }
  }
}
