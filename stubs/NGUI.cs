/* Stand-in for NGUI's widgets: each holds what is set on it; nothing is drawn. */
using UnityEngine;

public class UIButton : MonoBehaviour {
	public string normalSprite;
}

public class UILabel : MonoBehaviour {
	public string text;
}

public class UITexture : MonoBehaviour {
	public Texture mainTexture;
}

public class UICenterOnChild : MonoBehaviour {
	public System.Action<GameObject> onCenter;
}
