using UnityEngine;

/// <summary>
/// The player's bubble count, which is also its health. At 0 the player dies: a life is spent and
/// the level reloads, or the game is over when no life is left.
/// </summary>
public class PlayerHealth : MonoBehaviour {
	public int health = 100;
	// Damage zones send every physics step, so hits closer together than this are ignored.
	public float repeatDamageFrequency = 1f;

	int startHealth;
	Timer lastHitTimer = new Timer();

	void Awake() {
		startHealth = health;
	}

	void OnEnable() {
		Messenger.AddListener<DamageEvent>(gameObject, "Damage", OnTakeDamage);
		Messenger.AddListener(gameObject, "Resurect", OnResurect);
	}

	void OnDisable() {
		Messenger.RemoveListener<DamageEvent>(gameObject, "Damage", OnTakeDamage);
		Messenger.RemoveListener(gameObject, "Resurect", OnResurect);
	}

	public void UpdateHealthBar() {
		UIManager.Instance.SetBubbleCount(health);
	}

	// A reward handed out by the scene, such as a watched ad.
	public void AddHealth(int amount) {
		health += amount;
		UpdateHealthBar();
	}

	void OnTakeDamage(DamageEvent damageEvent) {
		// Already dead and waiting for the reload.
		if (health <= 0)
			return;
		if (lastHitTimer.running && lastHitTimer.elapsed < repeatDamageFrequency)
			return;

		health = Mathf.Max(health - damageEvent.damageAmount, 0);
		damageEvent.damageHandled = true;
		lastHitTimer.Reset();
		UpdateHealthBar();

		if (health == 0) {
			Messenger.Broadcast("Death");

			// A life of 0 is the last one, so dying with it ends the game.
			if (GameManager.Instance.life > 0) {
				GameManager.Instance.life--;
				UIManager.Instance.SetLifeCount(GameManager.Instance.life);
				GameManager.Instance.Reload();
			}
			else {
				UIManager.Instance.OpenPanel(UIManager.UIPanelType.GameOver);
			}
		}
	}

	/// <summary>
	/// Runs on the reload's "LoadLevel", before the level restores the player from the save, so the
	/// life spent and the fresh health are saved first (as a gained life is) and not undone.
	/// </summary>
	void OnResurect() {
		health = startHealth;
		lastHitTimer.Stop();
		UpdateHealthBar();
		GameManager.Instance.SavePlayer();
	}
}
