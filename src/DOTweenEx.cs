using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Counting text tweens: the label runs from one number to another over a duration, each step
/// written through an optional formatter (plain number text without one).
/// </summary>
public static class DOTweenEx
{
    /// <summary>
    /// Counts the label from from to to in whole numbers, from the tween's first update.
    /// </summary>
    public static Tweener DOTextInt(this Text target, int from, int to, float duration, Func<int, string> format = null)
    {
        float current = from;
        return DOTween.To(() => current, x =>
        {
            current = x;
            target.text = FormatInt(Mathf.RoundToInt(x), format);
        }, (float)to, duration);
    }

    /// <summary>
    /// Counts the label from from to to through fractional values, from the tween's first update.
    /// </summary>
    public static Tweener DOTextFloat(this Text target, float from, float to, float duration, Func<float, string> format = null)
    {
        float current = from;
        return DOTween.To(() => current, x =>
        {
            current = x;
            target.text = FormatFloat(x, format);
        }, to, duration);
    }

    static string FormatInt(int value, Func<int, string> format)
    {
        return format != null ? format(value) : value.ToString(CultureInfo.InvariantCulture);
    }

    static string FormatFloat(float value, Func<float, string> format)
    {
        return format != null ? format(value) : value.ToString(CultureInfo.InvariantCulture);
    }
}
