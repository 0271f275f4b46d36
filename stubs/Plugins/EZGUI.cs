// Stand-in for the EZ GUI plug-in: controls that hold their text, colour, value and hidden state, panel managers, text fades.
// The console is the screen: a SpriteText writes each text it shows as one line, "[SpriteText <object name>] <text>".
// Device side, for the host and tests:
//   control.Tap()                    (UIButton, UIButton3D, UISlider; not while hidden) a finger tap: the input delegates get PRESS, RELEASE
//                                    and TAP (targetObj = the control), then the value-changed delegates run, then
//                                    methodToInvoke is sent by name to scriptWithMethodToInvoke's object (private methods too).
//   slider.Slide(float value)        a finger moves the slider: sets Value and runs the value-changed delegates.
//   control.DropOn(GameObject target) drag the control onto target and let go: sends OnEZDragDrop(EZDragDropParams
//                                    { evt = Dropped, dragObj = control }) to the target's scripts with DropHandled reset to
//                                    false; nothing moves, so a drop the target leaves unhandled leaves the control where it was.
using System.Collections;
using UnityEngine;

public interface IUIObject {
	GameObject gameObject { get; }
	string name { get; set; }
	bool DropHandled { get; set; }
}

public struct POINTER_INFO {
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, RELEASE_OFF, DRAG }
	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

public enum EZDragDropEvent { Dragged, Dropped }

public struct EZDragDropParams {
	public EZDragDropEvent evt;
	public IUIObject dragObj;
}

public class SpriteText : MonoBehaviour {
	public Color color = Color.white;
	public Camera renderCamera;
	string text = "";
	bool hidden;

	public string Text {
		get { return text; }
		set {
			if (value == text) return;
			text = value;
			Show();
		}
	}

	public void Hide(bool hide) {
		bool wasHidden = hidden;
		hidden = hide;
		if (renderer) renderer.enabled = !hide;
		if (wasHidden && !hide) Show();
	}

	public bool IsHidden() { return hidden; }

	public void SetColor(Color c) { color = c; }

	void Show() {
		if (!hidden && !string.IsNullOrEmpty(text)) System.Console.WriteLine("[SpriteText " + name + "] " + text.Replace('\n', ' '));
	}
}

// The part that EZ GUI's controls share.
public abstract class UIControl : MonoBehaviour, IUIObject {
	public Color color = Color.white;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	string text = "";
	bool hidden;
	EZInputDelegate inputDelegates;
	EZValueChangedDelegate changedDelegates;

	public bool DropHandled { get; set; }

	public virtual string Text { get { return text; } set { text = value; } }

	public virtual void Hide(bool hide) {
		hidden = hide;
		if (renderer) renderer.enabled = !hide;
	}

	public bool IsHidden() { return hidden; }

	public virtual void SetColor(Color c) { color = c; }

	public virtual void AddInputDelegate(EZInputDelegate del) { inputDelegates += del; }

	public virtual void AddValueChangedDelegate(EZValueChangedDelegate del) { changedDelegates += del; }

	public void Tap() {
		if (hidden) return; // a hidden control is not drawn, so no finger can reach it
		SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
		SendInput(POINTER_INFO.INPUT_EVENT.RELEASE);
		SendInput(POINTER_INFO.INPUT_EVENT.TAP);
		ValueChanged();
		if (scriptWithMethodToInvoke && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.SendMessage(methodToInvoke, SendMessageOptions.DontRequireReceiver);
	}

	public void DropOn(GameObject target) {
		DropHandled = false;
		EZDragDropParams parms = new EZDragDropParams { evt = EZDragDropEvent.Dropped, dragObj = this };
		target.SendMessage("OnEZDragDrop", parms, SendMessageOptions.DontRequireReceiver);
	}

	void SendInput(POINTER_INFO.INPUT_EVENT evt) {
		POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
		if (inputDelegates != null) inputDelegates(ref ptr);
	}

	protected void ValueChanged() {
		if (changedDelegates != null) changedDelegates(this);
	}
}

public class UIButton : UIControl {
	public void SetMaterial(Material mat) {
		if (renderer) renderer.material = mat;
	}

	public void SetTexture(Texture2D tex) {
		if (renderer && renderer.material) renderer.material.mainTexture = tex;
	}
}

public class UIButton3D : UIControl {}

public class UISlider : UIControl {
	public float Value;

	public void Slide(float value) {
		Value = value;
		ValueChanged();
	}
}

public class UIProgressBar : UIControl {
	public float Value;
}

// Brings in one child panel at a time, found by name at any depth below the manager.
public class UIPanelManager : MonoBehaviour {
	GameObject current;

	public void BringIn(string panelName) { BringInImmediate(panelName); }

	public void BringInImmediate(string panelName) {
		Transform panel = FindPanel(transform, panelName);
		if (panel == null) return;
		if (current && current != panel.gameObject) current.active = false;
		current = panel.gameObject;
		current.active = true;
	}

	public void Dismiss() { DismissImmediate(); }

	public void DismissImmediate() {
		if (current) current.active = false;
		current = null;
	}

	static Transform FindPanel(Transform parent, string panelName) {
		foreach (Transform child in parent) {
			if (child.name == panelName) return child;
			Transform found = FindPanel(child, panelName);
			if (found != null) return found;
		}
		return null;
	}
}

// Nothing is rendered, so a placement only keeps its screen position.
public class EZScreenPlacement : MonoBehaviour {
	public Camera renderCamera;
	public Vector3 screenPos;

	public void PositionOnScreen() {}

	public void PositionOnScreenRecursively() {}
}

public abstract class EZAnimation {
	public enum ANIM_MODE { By, FromTo }
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public static float linear(float time, float start, float delta, float duration) {
		return start + delta * time / duration;
	}

	public static float sinusInOut(float time, float start, float delta, float duration) {
		return start - delta / 2f * ((float)System.Math.Cos(System.Math.PI * time / duration) - 1f);
	}
}

// Fades the text's colour from begin to dest over dur seconds after delay (both modes alike), on the text's own object.
public class FadeTextAlpha : EZAnimation {
	public static FadeTextAlpha Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del) {
		FadeTextAlpha anim = new FadeTextAlpha();
		text.StartCoroutine(anim.Run(text, begin, dest, interp, dur, delay, startDel, del));
		return anim;
	}

	IEnumerator Run(SpriteText text, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del) {
		if (delay > 0f) yield return new WaitForSeconds(delay);
		if (startDel != null) startDel(this);
		for (float t = 0f; t < dur; t += Time.deltaTime) {
			text.SetColor(new Color(interp(t, begin.r, dest.r - begin.r, dur), interp(t, begin.g, dest.g - begin.g, dur),
				interp(t, begin.b, dest.b - begin.b, dur), interp(t, begin.a, dest.a - begin.a, dur)));
			yield return null;
		}
		text.SetColor(dest);
		if (del != null) del(this);
	}
}
