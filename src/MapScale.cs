/*
 * Zooms the map content by setting a uniform localScale. It also sets the width of the first
 * active path line to 15 times a scale value. ChangeZoom() applies a slider value of 0.5 or more.
 * ChangeZoom(float) applies a fixed step and keeps the result between 0.5 and 1.
 * ChangeZoomWithTouch and the Zoom coroutine turn deltaMagnitudeDiff into a step clamped to ±0.5
 * with the same 0.5 to 1 range. The touch fields hold pinch state for those two methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapScale : MonoBehaviour
{
    public Transform mapContent;
    public Transform patchContainer;

    public Text difText;
    public Slider slider;

    /// <summary>
    /// Set back to null when Zoom finishes.
    /// </summary>
    Coroutine zoomCoroutine;

    public float zoomTime = 0.3f;

    Touch touchZero;
    Touch touchOne;

    Vector2 touchZeroPrevPos;
    Vector2 touchOnePrevPos;

    float prevTouchDeltaMag;
    float touchDeltaMag;
    float deltaMagnitudeDiff;

    public float perspectiveZoomSpeed = 0.001f;
    /// <summary>
    /// Slider values under 0.5 are ignored and leave the previous scale.
    /// </summary>
    public void ChangeZoom()
    {
        float _scale = slider.value;

        if(_scale >= 0.5f)
        {
            mapContent.GetComponent<RectTransform>().localScale = new Vector3(_scale, _scale, _scale);

            LineRenderer _path = patchContainer.GetComponentsInChildren<LineRenderer>().FirstOrDefault(item => item.gameObject.activeInHierarchy);

            if (_path != null)
            {
                _path.widthMultiplier = 15 * mapContent.GetComponent<RectTransform>().localScale.x;
            }
        }

    }

    public void ChangeZoom(float _change)
    {

        // The step applies only if the result stays within 0.5 to 1; for example, scale 0.9 with a
        // step of 0.2 would give 1.1 and is ignored.
        if (mapContent.GetComponent<RectTransform>().localScale.x + _change <= 1 && mapContent.GetComponent<RectTransform>().localScale.x + _change >= 0.5f)
        {
            Vector3 _concreteScale = mapContent.GetComponent<RectTransform>().localScale;

            mapContent.GetComponent<RectTransform>().localScale = new Vector3(_concreteScale.x + _change, _concreteScale.y + _change, _concreteScale.z + _change);

            LineRenderer _path = patchContainer.GetComponentsInChildren<LineRenderer>().FirstOrDefault(item => item.gameObject.activeInHierarchy);

            if (_path != null)
            {
                // The width follows the scale after the step.
                _path.widthMultiplier = 15 * (_concreteScale.x + _change);
            }
        }
    }

    void ChangeZoomWithTouch()
    {
        // The sign is inverted and the difference scaled down: a diff of -200 gives +0.2 before
        // the clamp to ±0.5.
        float _change = -1 * deltaMagnitudeDiff / 1000;

        if (_change > 0.5f)
        {
            _change = 0.5f;
        }
        else
        if (_change < -0.5f)
        {
            _change = -0.5f;
        }

        Vector3 _concreteScale = mapContent.GetComponent<RectTransform>().localScale;

        Vector3 _newScale = new Vector3(_concreteScale.x + _change, _concreteScale.y + _change, _concreteScale.z + _change);

        LineRenderer _path = patchContainer.GetComponentsInChildren<LineRenderer>().FirstOrDefault(item => item.gameObject.activeInHierarchy);

        if (_concreteScale.x + _change <= 1 && _concreteScale.x + _change >= 0.5f)
        {            
            mapContent.GetComponent<RectTransform>().localScale = _newScale;

           

            if (_path != null)
            {
                // The width uses the scale from before the step.
                _path.widthMultiplier = 15 * _concreteScale.x;
            }
        }
    }
    IEnumerator Zoom()
    {      
        // This coroutine divides by 100 and keeps the sign: a diff of 30 gives +0.3.
        float _change = deltaMagnitudeDiff / 100;

        if (_change > 0.5f)
        {
            _change = 0.5f;
        }
        else
        if (_change < -0.5f)
        {
            _change = -0.5f;
        }

        Vector3 _concreteScale = mapContent.GetComponent<RectTransform>().localScale;

        Vector3 _newScale = new Vector3(_concreteScale.x + _change, _concreteScale.y + _change, _concreteScale.z + _change);

        LineRenderer _path = patchContainer.GetComponentsInChildren<LineRenderer>().FirstOrDefault(item => item.gameObject.activeInHierarchy);

        float timer = 0;

        if (_concreteScale.x + _change <= 1 && _concreteScale.x + _change >= 0.5f)
        {
            // Lerp advances by frame time over zoomTime seconds.
            while(timer < zoomTime)
            {
                mapContent.GetComponent<RectTransform>().localScale = Vector3.Lerp(_concreteScale, _newScale, timer / zoomTime);

                if (_path != null)
                {
                    _path.widthMultiplier = 15 * _concreteScale.x;
                }

                timer += Time.deltaTime;
                yield return null;
            }
        }

        // Cleared on finish, including when the step was out of range.
        zoomCoroutine = null;
    }
}
