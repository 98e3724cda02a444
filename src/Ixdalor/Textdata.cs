/* N.B. - Code-gen script MUST retain this static initializer below in order to call into the CAPI
*  before any other scripts that may attempt to call into the CAPI.
*/

namespace Ixdalor{
  public class Textdata
  {
    /// <summary>
    /// Static constructors run before the first use of this type, so even a plain reference sets up
    /// the native plugin.
    /// </summary>
    static Textdata()
    {
      NDKPlugin.EnsureInstantiated();
    }


    public Textdata(){}
  }

}
