/*
 * Gives button press feedback by scaling a passed GameObject with DOTween; press and release snap
 * instantly using zero-duration tweens.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonClickAnimation : MonoBehaviour
{
  public float onClickScale;
  public float toScaleTime;
  public float fromScaleTime;
  public void AnimateButtonClick(GameObject go)
  {
    // The tween back to scale 1 starts only on completion, so the two steps run in sequence.
    go.transform.DOScale(this.onClickScale, this.toScaleTime).OnComplete(() => go.transform.DOScale(1f, this.fromScaleTime));
  }

  public void OnButtonDown(GameObject go) => go.transform.DOScale(this.onClickScale, 0.0f);

  public void OnButtonUp(GameObject go) => go.transform.DOScale(1f, 0.0f);
}
