// Stand-in for PlayMaker (HutongGames.PlayMaker): the game only imports the namespace.
namespace HutongGames.PlayMaker
{
}
