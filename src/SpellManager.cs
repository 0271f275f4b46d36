/*
 * Keeps the spell catalogue, the spell book and the quick-cast slots. Start builds one catalogue
 * entry per icon and puts the five starting spells into the book and the first five slots. It then
 * unlocks more spells from each school's level in GameManager. Each slot holds a Spell that
 * carries its mana cost and whether it needs a target. Choosing or replacing the current slot sets
 * which target-marker script is on and whether the marker renders. Other game code uses the
 * lookups by school and level, icon name and spell name, and the damage formula that adds
 * GameManager's school bonus.
 */
using UnityEngine;

public class SpellManager : MonoBehaviour {
	/// <summary>
	/// Quick-cast buttons. Start fills any empty entry from the object named "Slot 1", "Slot 2" and
	/// so on, and their count sets totalSlots.
	/// </summary>
	public UIButton[] slot;

	public AudioClip SFXClick;

	public AudioClip SFXDroppedSpell;

	public AudioClip SFXCannotDropSpell;

	/// <summary>
	/// Marker used when the current spell needs a target. Start replaces it with the scene object
	/// named targetSpell when one exists, and reads both marker scripts from it.
	/// </summary>
	public Transform targetSpell;
	private rotateTargetSpell rotateTargetIcon;

	/// <summary>
	/// Tint for slots that are not current: white at 35% opacity. The current slot gets full
	/// opacity.
	/// </summary>
	Color alphaColor = new Color(1.0f, 1.0f, 1.0f, 0.35f);
	Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	
	private teleportSpell teleportIcon;

	/// <summary>
	/// Every spell name. This order is not the index into mySpells or spellIcon, which Start maps
	/// by hand.
	/// </summary>
	public enum Spells {
		Fireball,
		HolyStrike,
		Lightning,
		Heal,
		Shield,
		Tornado,
		Magma,
		Teleport,
		IceStorm,
		ArcaneMissile,
		LightningBall,
		ZombieArms,
		ShieldGreen,
		RotatingAxes,
		HealHigh,
		FireStorm}

	;

	/// <summary>
	/// Catalogue built in Start, one entry per spellIcon element. totalSpells is its length.
	/// </summary>
	private SpellAttributes[] mySpells;
	private int totalSpells;

	public int totalSlots;
	/// <summary>
	/// Index into slot and spellArray of the spell that will be cast. The getters below read
	/// spellArray at this index, so it must be below totalSlots and point at a filled entry.
	/// </summary>
	public int currentSlot;

	/// <summary>
	/// One Spell per slot. An entry stays null until addOnSlot or changeSpellSlot fills it, and
	/// only slots 0-4 are filled in Start.
	/// </summary>
	private Spell[] spellArray;

	/// <summary>
	/// Icon materials in the same index order as the spell-name arrays. Start writes mySpells[15],
	/// so this needs at least 16 entries.
	/// </summary>
	public Material[] spellIcon;

	/// <summary>
	/// Number of spells placed in the book so far, which is also the next free bookSlot index.
	/// </summary>
	private int spellsUnlocked;
	
	/// <summary>
	/// Catalogue record for one spell: its name, its school, the school level that unlocks it (0
	/// for starting spells), an active flag and its icon.
	/// </summary>
	private class SpellAttributes {

		Spells spellName;
		GameManager.magicSchool magicSchool;
		int spellLevel;
		bool spellActive;
		Material icon;

		public SpellAttributes (Spells newName, GameManager.magicSchool mSchool, int newLevel, Material newIcon){
			spellActive = false;
			spellName = newName;
			spellLevel = newLevel;
			magicSchool = mSchool;
			icon = newIcon;
		}

		public void setName (Spells newName) {
			spellName = newName;
		}

		public Spells getName () {
			return spellName;
		}

		public void setMagicSchool (GameManager.magicSchool newSchool) {
			magicSchool = newSchool;
		}

		public GameManager.magicSchool getMagicSchool () {
			return magicSchool;
		}


		public void setSpellLevel (int newLevel) {
			spellLevel = newLevel;
		}
		
		public int getSpellLevel () {
			return spellLevel;
		}

		public void setSpellActive (bool activateOrNot) {
			spellActive = activateOrNot;
		}

		public bool isActive () {
			return spellActive;
		}

		public void setIcon (Material newIcon) {
			icon = newIcon;
		}

		public Material getIcon () {
			return icon;
		}
	}


	/// <summary>
	/// Spell book buttons, one per catalogue entry. They are filled in unlock order, not catalogue
	/// order.
	/// </summary>
	UIButton[] bookSlot;

	/// <summary>
	/// Shows the spell's icon on the next free book button and moves the counter on. There is one
	/// button per catalogue entry, so this can run at most totalSpells times.
	/// </summary>
	private void addOnBook(SpellAttributes spell){
		bookSlot [spellsUnlocked].SetMaterial (spell.getIcon());	
		bookSlot [spellsUnlocked].Hide (false);
		spellsUnlocked ++;

	}

	/// <summary>
	/// Puts a fresh Spell in the slot, which sets its mana cost and target flag. The button is
	/// tinted full if this is the current slot and faded otherwise. The target marker is left as it
	/// is.
	/// </summary>
	private void addOnSlot(SpellAttributes spell, int slotNumber){
		spellArray[slotNumber] = new Spell (spell.getName());
		slot [slotNumber].SetMaterial (spell.getIcon());
		if (currentSlot == slotNumber) {
			slot [slotNumber].SetColor (normalColor);
		} else {
			slot [slotNumber].SetColor (alphaColor);
		}
	}

	/// <summary>
	/// Returns the icon of the first catalogue entry whose school and level both match, or null if
	/// none does. For example, Holy level 1 gives the Tornado icon.
	/// </summary>
	public Material getIconForLevel (GameManager.magicSchool magicSchool, int level) {

		Material iconSpell = null;

		for (int i = 0; i < totalSpells; i ++) {
			if (mySpells[i].getMagicSchool() == magicSchool && mySpells[i].getSpellLevel() == level) {
				iconSpell = mySpells[i].getIcon();
				break;
			}
		}
		return iconSpell;
	}

	/// <summary>
	/// Uses the same first-match search as getIconForLevel but returns the spell's name in the
	/// current language. Each case gives the spell's row in the name arrays: rows 0-14 follow the
	/// names in alphabetical order and FireStorm is row 15. The result is null when nothing
	/// matches.
	/// </summary>
	public string getTextForLevel (GameManager.magicSchool magicSchool, int level) {
	
		string text = null;


		for (int i = 0; i < totalSpells; i ++) {
			if (mySpells[i].getMagicSchool() == magicSchool && mySpells[i].getSpellLevel() == level) {
				Spells spellName = mySpells[i].getName();
				switch (spellName) {
					case Spells.ArcaneMissile:
						text = getStringLang(0);
						break;
					case Spells.Fireball:
					    text = getStringLang(1);
					    break;
					case Spells.Heal:
					    text = getStringLang(2);
					    break;
                    case Spells.HealHigh:
                        text = getStringLang(3);
                        break;
                    case Spells.HolyStrike:
                        text = getStringLang(4);
                        break;
                    case Spells.IceStorm:
                        text = getStringLang(5);
                        break;
                    case Spells.Lightning:
                        text = getStringLang(6);
                        break;
                    case Spells.LightningBall:
                        text = getStringLang(7);
                        break;
					case Spells.Magma:
                        text = getStringLang(8);
                        break;
                    case Spells.RotatingAxes:
                        text = getStringLang(9);
                        break;
					case Spells.Shield:
                        text = getStringLang(10);
                        break;
                    case Spells.ShieldGreen:
                        text = getStringLang(11);
                        break;
					case Spells.Teleport:
                        text = getStringLang(12);
                        break;
                    case Spells.Tornado:
                        text = getStringLang(13);
                        break;
                    case Spells.ZombieArms:
                        text = getStringLang(14);
                        break;
                    case Spells.FireStorm:
                        text = getStringLang(15);
                        break;
				}
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// Adds to the book the first catalogue spell that matches school and level. It neither marks
	/// the spell active nor puts it in a slot, and a miss does nothing.
	/// </summary>
	public void unlockSpellForLevel (GameManager.magicSchool magicSchool, int level) {

		for (int i = 0; i < totalSpells; i ++) {
			if (mySpells[i].getMagicSchool() == magicSchool && mySpells[i].getSpellLevel() == level) {
			  	addOnBook(mySpells[i]);
				break;
			}
		}

	}

	
	/// <summary>
	/// The steps must run in this order: slots and spellArray must exist before addOnSlot, bookSlot
	/// before addOnBook, and the five starting entries before the loop that places them.
	/// </summary>
	void Start () {

		// If no object has this name, the inspector value is kept. Either way targetSpell must be
		// set, because the next two lines read components from it.
		GameObject targ = GameObject.Find("targetSpell");
		if (targ != null)
			targetSpell = targ.transform;

		rotateTargetIcon = targetSpell.GetComponent<rotateTargetSpell>();
		teleportIcon = targetSpell.GetComponent<teleportSpell>();

		totalSlots = slot.Length;
		spellArray  = new Spell [totalSlots];
	

		for (int s = 0; s < totalSlots; s ++) {
			if (slot[s] == null) {
				// Scene names count from 1, so index 0 looks for "Slot 1".
				slot [s] = GameObject.Find ("Slot " + (s + 1)).GetComponent<UIButton>();
			}
			// parseInput filters out every event except a press. A value change then runs
			// delegateAction to switch slots.
			slot [s].AddInputDelegate (parseInput);
			slot [s].AddValueChangedDelegate (delegateAction);
		}

		// The catalogue size comes from the icon array, so the scene needs buttons "Spell slot 1"
		// through "Spell slot N".
		totalSpells = spellIcon.Length;

		bookSlot = new UIButton [totalSpells];

		for (int b = 0; b < totalSpells; b ++) {
			bookSlot[b] = GameObject.Find ("Spell slot " + (b + 1)).GetComponent<UIButton>();
		}

		mySpells = new SpellAttributes [totalSpells];
	
		// PIROMANCER
		mySpells [0] = new SpellAttributes (Spells.Fireball, GameManager.magicSchool.Piromancy, 0, spellIcon[1]);
		// HOLY
		mySpells [1] = new SpellAttributes (Spells.HolyStrike, GameManager.magicSchool.Holy, 0, spellIcon[4]);    
		mySpells [2] = new SpellAttributes (Spells.Teleport, GameManager.magicSchool.Holy, 0, spellIcon[12]); 
		mySpells [3] = new SpellAttributes (Spells.Heal, GameManager.magicSchool.Holy, 0, spellIcon[2]); 	
		mySpells [4] = new SpellAttributes (Spells.Shield, GameManager.magicSchool.Holy, 0, spellIcon[10]); 

		// Entry i goes to book button i and slot i, so at least five slots must exist.
		for (int i = 0; i < 5; i ++) {
			mySpells [i].setSpellActive (true);
			addOnBook(mySpells[i]);
			addOnSlot(mySpells[i], i);
		}

		// The entries from here on stay locked until their school reaches the listed level.
		mySpells [5] = new SpellAttributes (Spells.Tornado, GameManager.magicSchool.Holy, 1, spellIcon[13]); 
		mySpells [6] = new SpellAttributes (Spells.Magma, GameManager.magicSchool.Piromancy, 1, spellIcon[8]);
		mySpells [7] = new SpellAttributes (Spells.Lightning, GameManager.magicSchool.Lightning, 5, spellIcon[6]);
		mySpells [8] = new SpellAttributes (Spells.IceStorm, GameManager.magicSchool.Holy, 3, spellIcon[5]);
		mySpells [9] = new SpellAttributes (Spells.ArcaneMissile, GameManager.magicSchool.Necromancy, 1, spellIcon[0]);
		mySpells [10] = new SpellAttributes (Spells.LightningBall, GameManager.magicSchool.Lightning, 1, spellIcon[7]);
		mySpells [11] = new SpellAttributes (Spells.ZombieArms, GameManager.magicSchool.Necromancy, 3, spellIcon[14]);
		mySpells [12] = new SpellAttributes (Spells.ShieldGreen, GameManager.magicSchool.Holy, 4, spellIcon[11]);
		mySpells [13] = new SpellAttributes (Spells.RotatingAxes, GameManager.magicSchool.Necromancy, 5, spellIcon[9]);
		mySpells [14] = new SpellAttributes (Spells.HealHigh, GameManager.magicSchool.Holy, 5, spellIcon[3]);
		mySpells [15] = new SpellAttributes (Spells.FireStorm, GameManager.magicSchool.Piromancy, 5, spellIcon[15]);


		// A school level n checks levels 1 to n in turn. With piromancyLevel 5, Magma (level 1)
		// and FireStorm (level 5) join the book and levels 2-4 match nothing. The order of these
		// four blocks sets the book order after the starting spells.
		if (GameManager.piromancyLevel > 0) {
			for (int i = 0; i < GameManager.piromancyLevel; i ++) {
				unlockSpellForLevel(GameManager.magicSchool.Piromancy, (i + 1));
			}
		}
		if (GameManager.necromancyLevel > 0) {
			for (int i = 0; i < GameManager.necromancyLevel; i ++) {
				unlockSpellForLevel(GameManager.magicSchool.Necromancy, (i + 1));
			}
		}

		if (GameManager.holyLevel > 0) {
			for (int i = 0; i < GameManager.holyLevel; i ++) {
				unlockSpellForLevel(GameManager.magicSchool.Holy, (i + 1));
			}
		}

		if (GameManager.lightningLevel > 0) {
			for (int i = 0; i < GameManager.lightningLevel; i ++) {
				unlockSpellForLevel(GameManager.magicSchool.Lightning, (i + 1));
			}
		}

	}



	/// <summary>
	/// Makes numSlot current, plays the click and fades every other button. It then sets the marker
	/// from the new spell: the teleport marker for Teleport, the rotating marker for other target
	/// spells, and no marker at all for spells without a target.
	/// </summary>
	public void activateSlot (int numSlot) {
		AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.4f);
	
		currentSlot = numSlot;
		

		for(int i = 0; i < totalSlots; i ++ ) {
			if (i!= numSlot) {
				slot[i].SetColor (alphaColor);
			} else {
		    	slot[i].SetColor (normalColor);
			}
		}

		if (spellArray[currentSlot].targetSpell()) {

			if (spellArray[currentSlot].getTypeSpell() == Spells.Teleport) {
					rotateTargetIcon.enabled = false;
					teleportIcon.enabled = true;
					targetSpell.renderer.enabled = true;
			} else {
					teleportIcon.enabled = false;
					rotateTargetIcon.enabled = true;
					targetSpell.renderer.enabled = true;
			}

		} else {
				teleportIcon.enabled = false;
				rotateTargetIcon.enabled = false;
				targetSpell.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Reads the current slot's Spell, so that slot must hold one.
	/// </summary>
	public bool isCurrentSpellTarget () {
		return spellArray[currentSlot].targetSpell();
	}

	public Spells getCurrentSpell () {
		return spellArray[currentSlot].getTypeSpell();
	}

	public float getManaCost () {
		return spellArray[currentSlot].getManaCost();
	}

	/// <summary>
	/// Per-slot spell built from its type alone. The constructor sets the mana cost and whether a
	/// target is needed, and every enum value has a case.
	/// </summary>
	private class Spell {
		Spells type;
		private float manaCost;
		bool isTargetSpell;
		public Spell (Spells typeSpell) {
			type = typeSpell;
			setMana();
		}
		private void setMana() {

			switch (type) {
			case Spells.Fireball:
				manaCost = 6.0f;
				isTargetSpell = false;
				break;
			case Spells.HolyStrike:
				manaCost = 3.0f;
				isTargetSpell = true;
				break;
			case Spells.Lightning:
				manaCost = 12.0f;
				isTargetSpell = true;
				break;
			case Spells.Heal:
				manaCost = 8.0f;
				isTargetSpell = false;
				break;
			case Spells.Shield:
				manaCost = 6.0f;
				isTargetSpell = false;
				break;
			case Spells.Tornado:
				manaCost = 13.0f;
				isTargetSpell = false;
				break;
			case Spells.Magma:
				manaCost = 5.0f;
				isTargetSpell = true;
				break;
			case Spells.Teleport:
				manaCost = 5.0f;
				isTargetSpell = true;
				break;
			case Spells.IceStorm:
				manaCost = 8.0f;
				isTargetSpell = true;
				break;
			case Spells.ArcaneMissile:
				manaCost = 6.0f;
				isTargetSpell = false;
				break;
			case Spells.LightningBall:
				manaCost = 6.0f;
				isTargetSpell = false;
				break;
			case Spells.ZombieArms:
				manaCost = 7.0f;
				isTargetSpell = true;
				break;
			case Spells.ShieldGreen:
				manaCost = 8.0f;
				isTargetSpell = false;
				break;
			case Spells.RotatingAxes:
				manaCost = 9.0f;
				isTargetSpell = false;
				break;
			case Spells.HealHigh:
				manaCost = 12.0f;
				isTargetSpell = false;
				break;
			case Spells.FireStorm:
				manaCost = 15.0f;
				isTargetSpell = true;
				break;
			
			}
		}
		public float getManaCost () {
			return manaCost;
		}
		public bool targetSpell () {
			return isTargetSpell;
		}

		public Spells getTypeSpell() {
			return type;
		}
	}

	/// <summary>
	/// Finds the catalogue spell whose icon material has this name. When nothing matches it returns
	/// Fireball, so a miss looks the same as a real Fireball.
	/// </summary>
	public Spells searchIconSpell (string searchMaterial) {

		Spells returnSpell = Spells.Fireball;

		for (int i = 0; i < totalSpells; i ++) {
			string nameMatSearch = mySpells[i].getIcon().name;
			
			if (nameMatSearch == searchMaterial) {
				returnSpell = mySpells[i].getName();
				break;
			}
		}
		return returnSpell;
	}

	/// <summary>
	/// Converts the name with fromStringToEnum and returns the school of the first matching
	/// catalogue entry. An unknown name converts to Fireball and so gives Piromancy, which is also
	/// the default.
	/// </summary>
	public GameManager.magicSchool getSpellSchool (string value) {
		Spells spell = fromStringToEnum(value);
		GameManager.magicSchool returnSchool = GameManager.magicSchool.Piromancy;

		for (int i = 0; i < totalSpells; i ++) {
			if (mySpells[i].getName() == spell) {
				returnSchool = mySpells[i].getMagicSchool();
				break;
			}
		}

		return returnSchool;
	}

	/// <summary>
	/// Case-sensitive name match. The HolyStrike case expects "Holystrike" with a lower-case s, and
	/// any other string gives Fireball.
	/// </summary>
	public Spells fromStringToEnum (string value) {
		Spells returnSpell = Spells.Fireball;

		switch (value) {
			case "Fireball":
				returnSpell = Spells.Fireball;
				break;
			case "Holystrike":
				returnSpell = Spells.HolyStrike;
				break;
			case "Lightning":
				returnSpell = Spells.Lightning;
				break;
			case "Heal":
				returnSpell = Spells.Heal;
				break;
			case "Shield":
				returnSpell = Spells.Shield;
				break;
			case "Tornado":
				returnSpell = Spells.Tornado;
				break;
			case "Magma":
				returnSpell = Spells.Magma;
				break;
			case "Teleport":
				returnSpell = Spells.Teleport;
				break;
			case "IceStorm":
				returnSpell = Spells.IceStorm;
				break;
			case "ArcaneMissile":
				returnSpell = Spells.ArcaneMissile;
				break;
			case "LightningBall":
				returnSpell = Spells.LightningBall;
				break;
			case "ZombieArms":
				returnSpell = Spells.ZombieArms;
				break;
			case "ShieldGreen":
				returnSpell = Spells.ShieldGreen;
				break;
			case "RotatingAxes":
				returnSpell = Spells.RotatingAxes;
				break;
			case "HealHigh":
				returnSpell = Spells.HealHigh;
				break;
			case "FireStorm":
				returnSpell = Spells.FireStorm;
				break;

		}

		return returnSpell;

	}


	/// <summary>
	/// Adds a base value to the school's bonus from GameManager. For example, "Fireball" with
	/// piromancyDamage 10 gives 60. Shield and ShieldGreen add holyProtection instead, while
	/// Tornado, Heal, HealHigh, Teleport and unknown names give 0.
	/// </summary>
	public float getSpellDamage (string typeSpell) {

		float valueDamage = 0.0f;

		

		switch (typeSpell) {
			case "Fireball":
				valueDamage =  50.0f + GameManager.piromancyDamage;
				break;
			case "Holystrike":
				valueDamage =  35.0f + GameManager.holyDamage;
				break;
			case "Lightning":
				valueDamage =  62.0f + GameManager.lightningDamage;
				break;
			case "Shield":
				valueDamage = 2.0f + GameManager.holyProtection;
				break;
			case "Tornado":
				valueDamage = 0.0f;
				break;
			case "Magma":
				valueDamage = 40.0f + GameManager.piromancyDamage;
				break;
			case "IceStorm":
				valueDamage =  45.0f + GameManager.holyDamage;
				break;
			case "ArcaneMissile":
				valueDamage =  52.0f + GameManager.necromancyDamage;
				break;
			case "LightningBall":
				valueDamage =  53.0f + GameManager.lightningDamage;
				break;
			case "ZombieArms":
				valueDamage =  5.0f + GameManager.necromancyDamage;
				break;
			case "ShieldGreen":
				valueDamage =  4.0f + GameManager.holyProtection;
				break;
			case "RotatingAxes":
				valueDamage =  55.0f + GameManager.necromancyDamage;
				break;
			case "FireStorm":
				valueDamage =  65.0f + GameManager.piromancyDamage;
				break;
			default: 
				valueDamage = 0.0f;
				break;
		}

		return valueDamage;
	}

	public Spells getTypeSpellOnSlot (int slot) {
		return spellArray[slot].getTypeSpell();
	}

	public void cannotDropSpellHere() {
		AudioSource.PlayClipAtPoint(SFXCannotDropSpell, GameManager.playerTransform.position, 0.4f);
	}

	/// <summary>
	/// Puts a dropped spell into a slot and plays the drop sound. The button's icon and tint stay
	/// unchanged. The marker is updated by activateSlot's rules only when this slot is the current
	/// one.
	/// </summary>
	public void changeSpellSlot (int slot, Spells type) {
		AudioSource.PlayClipAtPoint(SFXDroppedSpell, GameManager.playerTransform.position, 0.4f);
		spellArray[slot] = new Spell (type);

	
		if (currentSlot == slot) {
			//target spell
			if (spellArray[slot].targetSpell()) {

				if (spellArray[slot].getTypeSpell() == Spells.Teleport) {
					rotateTargetIcon.enabled = false;
					teleportIcon.enabled = true;
				} else {
					teleportIcon.enabled = false;
					rotateTargetIcon.enabled = true;
				}

				targetSpell.renderer.enabled = true;
			} else {
				teleportIcon.enabled = false;
				rotateTargetIcon.enabled = false;
				targetSpell.renderer.enabled = false;
			}

		}
	}

	/// <summary>
	/// Set when a slot button changes the current slot. This class never clears it.
	/// </summary>
	public bool iconSpellTouched;

	/// <summary>
	/// Turns every pointer event except a press into NO_CHANGE, so slot buttons react on touch-down
	/// only.
	/// </summary>
	private void parseInput (ref POINTER_INFO ptr) {
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.PRESS)
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
	}

	/// <summary>
	/// Spell names per language, indexed as in getTextForLevel. Each array needs at least 16
	/// entries.
	/// </summary>
	public string[] spellNameEng;
	public string[] spellNameSpa;
	public string[] spellNameGer;


	/// <summary>
	/// Picks the array that matches GameManager.Lang. Any other language gives null.
	/// </summary>
	private string getStringLang (int idx) {
		string textLang = null;
		if (GameManager.Lang == GameManager.Languages.spanish) {
			textLang = spellNameSpa [idx];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			textLang = spellNameEng [idx];
		} else if(GameManager.Lang == GameManager.Languages.german) {
			textLang = spellNameGer [idx];
		}
		return textLang;
	}

	/// <summary>
	/// Finds which slot sent the event and activates it. Tapping the slot that is already current
	/// does nothing, not even the click.
	/// </summary>
	private void delegateAction (IUIObject obj) {
		for(int s = 0; s < totalSlots; s ++) {
			if(obj == slot[s] && currentSlot != s) {
				iconSpellTouched = true;
				activateSlot(s);
				break;
			}
		}
	}
}
