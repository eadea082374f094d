// Replaces the Parse SDK: DeckSpotlightManager names its namespace and uses nothing from it.
namespace Parse
{
}
