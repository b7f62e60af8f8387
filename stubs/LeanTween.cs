// Stand-in for the tween library LeanTween: the game's tweens last at most 0.2 s, so each one is
// applied at once.
using UnityEngine;

public static class LeanTween
{
    public static void rotateZ(GameObject gameObject, float to, float time)
    {
        gameObject.transform.localRotation = Quaternion.Euler(0, 0, to);
    }

    public static void alpha(GameObject gameObject, float to, float time)
    {
        var renderer = gameObject.GetComponent<SpriteRenderer>();
        if (renderer != null) renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, to);
    }
}
