/* N.B. - Code-gen script MUST retain this static initializer below in order to call into the CAPI
*  before any other scripts that may attempt to call into the CAPI.
*/

namespace Ixdalor{
  public class TextdataEntry
  {
    static TextdataEntry()
    {
      NDKPlugin.EnsureInstantiated();
    }

    /// <summary>
    /// Constructing one is enough to run the static initializer and set up the native plugin.
    /// </summary>
    public TextdataEntry(){}
  }

}
