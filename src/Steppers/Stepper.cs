/*
 * Forwards each trigger entry on a stepper to the GameSteps set by BindToGame, passing its own
 * collider and the other one.
 */
using UnityEngine;

namespace Steppers
{
	public class Stepper : CheckedMonoBehaviour
	{
		GameSteps game;

		public void BindToGame(GameSteps game)
		{
			this.game = game;
		}

		public void OnTriggerEnter2D(Collider2D otherCollider)
		{
			game.OnStepperEnteredCollisionWith(GetComponent(typeof(Collider2D)) as Collider2D, otherCollider);
		}
	}
}
