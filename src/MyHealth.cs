using UnityEngine;

/// <summary>
/// The player's health, mana and buffs. The values live in GameManager (health, mana and their
/// maxima), which the save reads, so they are always current; the HUD bars show current / max.
/// At zero health the player dies through PlayerMain.GameOver, and this component disables itself
/// until PlayerMain.Reset enables it again.
/// </summary>
public class MyHealth : MonoBehaviour {

	public UIProgressBar healthBar;
	public UIProgressBar manaBar;

	private PlayerMain playerScript;

	private bool shield = false;
	private bool ancientPower = false;
	private bool divineStrength = false;

	// In Start, not Awake: PlayerMain's Awake looks this component up, so it is added first.
	void Start() {
		playerScript = GetComponent<PlayerMain>();
	}

	/// <summary>
	/// Traps and projectiles send "OnDamage" with the damage.
	/// </summary>
	void OnDamage(float damage) {
		delHealth(damage);
	}

	private void refreshBars() {
		if (healthBar != null) {
			healthBar.Value = GameManager.health / GameManager.maxHealth;
		}
		if (manaBar != null) {
			manaBar.Value = GameManager.mana / GameManager.maxMana;
		}
	}

	public void setHealth(float value) {
		GameManager.health = value;
		refreshBars();
	}

	public void setMana(float value) {
		GameManager.mana = value;
		refreshBars();
	}

	public void setHealthValue(float value) {
		setHealth(value);
	}

	public void setManaValue(float value) {
		setMana(value);
	}

	public float getHealth() {
		return GameManager.health;
	}

	public float getMaxHealth() {
		return GameManager.maxHealth;
	}

	public void addHealth(float howMuch) {
		setHealth(Mathf.Clamp(GameManager.health + howMuch, 0, GameManager.maxHealth));
	}

	public void addMana(float howMuch) {
		setMana(Mathf.Clamp(GameManager.mana + howMuch, 0, GameManager.maxMana));
	}

	public void addMaxHealth(float howMuch) {
		GameManager.maxHealth += howMuch;
		refreshBars();
	}

	public void addMaxMana(float howMuch) {
		GameManager.maxMana += howMuch;
		refreshBars();
	}

	public void delMana(float howMuch) {
		setMana(Mathf.Clamp(GameManager.mana - howMuch, 0, GameManager.maxMana));
	}

	/// <summary>
	/// Nothing is taken while dead. The shield takes its flat reduction off each hit first; a hit
	/// it absorbs whole does nothing. A hit that leaves health above zero plays the player's hit
	/// reaction, otherwise the player dies before this returns.
	/// </summary>
	public void delHealth(float howMuch) {
		if (!enabled) {
			return;
		}
		if (shield) {
			howMuch -= playerScript.getShieldDamageReduction();
			if (howMuch <= 0) {
				return;
			}
		}
		GameManager.health -= howMuch;
		if (GameManager.health <= 0) {
			die();
		} else {
			refreshBars();
			playerScript.getHit();
		}
	}

	public void instantKill() {
		if (enabled) {
			die();
		}
	}

	private void die() {
		GameManager.health = 0;
		refreshBars();
		enabled = false;
		playerScript.GameOver();
	}

	public bool iveMana(float cost) {
		return GameManager.mana >= cost;
	}

	public bool iveMaxMana() {
		return GameManager.mana >= GameManager.maxMana;
	}

	public bool iveShield() {
		return shield;
	}

	public void setShield(bool activate) {
		shield = activate;
	}

	public bool iveAncientPower() {
		return ancientPower;
	}

	public void setAncientPower(bool activate) {
		ancientPower = activate;
	}

	public bool iveDivineStrength() {
		return divineStrength;
	}

	public void setDivineStrength(bool activate) {
		divineStrength = activate;
	}
}
