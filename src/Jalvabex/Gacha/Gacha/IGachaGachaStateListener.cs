/*
 * Listener interface whose single callback receives an integer index.
 */
namespace Jalvabex.Gacha.Gacha
{
  public interface IGachaGachaStateListener
  {
    void OnNext(int index);
  }
}
