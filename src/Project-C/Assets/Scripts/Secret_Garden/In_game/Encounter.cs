// The PRIRORA.Encounter namespace that InteractionHUD names in a using; it holds nothing that the game calls.
namespace PRIRORA.Encounter
{
}
