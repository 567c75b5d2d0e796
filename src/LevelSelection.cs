/// <summary>
/// The map a session is played in. Stored as a byte (LevelParams reads it back from the Photon
/// hashtable as byte). Maps A to D of the host panel are the four scenes in Constants order; the
/// scene names OperationTheater and HotelLibrary are the same maps as PoliceState and
/// DestroyedBuilding. 4 is the test scene.
/// </summary>
public enum LevelSelection : byte
{
    AdvertisingComplex = 0,
    ChildrensDrawing = 1,
    PoliceState = 2,
    OperationTheater = PoliceState,
    DestroyedBuilding = 3,
    HotelLibrary = DestroyedBuilding,
    Sandbox = 4
}
