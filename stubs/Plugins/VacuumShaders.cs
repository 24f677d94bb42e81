// Library stand-in: VacuumShaders Curved World; src only imports the namespace.
namespace VacuumShaders.CurvedWorld
{
    internal static class Placeholder { }
}
