/*
 * Unity component exposing a RectTransform list and an integer offset, default 125, as serialized
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class iPhoneXUIChanger : MonoBehaviour
{
    public List<RectTransform> rectTransforms;

    public int offsetValue = 125;
}
