/*
 * Declares an empty class with no members in the GamePlayObjects namespace.
 */
using Assets.Scripts.GamePlayObjects;


namespace Assets.Scripts.GamePlayObjects
{
	  class List
	  {
	  }
}
