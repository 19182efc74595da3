namespace Assets.Scripts.GamePlayObjects.AI
{
	// Named in using lines; no type of the game lives here.
}
