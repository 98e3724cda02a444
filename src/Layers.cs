/// <summary>
/// Named layer numbers: Back, Middle and Front are 0 to 2, UIPopUp is 16 and UI is 28.
/// </summary>
enum Layers
{
    Back = 0,
    Middle = 1,
    Front = 2,
    UI = 28,
    UIPopUp = 16
}
