/*
 * Animates a karma percentage from zero up to a target, updating the label and a per-instance
 * material's "_Karma", "_Speed" and "_Tiling" values each frame. SetValue stops any running
 * animation before starting a new one. The copied material is destroyed together with the
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Karma : MonoBehaviour
{
    [SerializeField] private Image _line;
    [SerializeField] private TextMeshProUGUI _text;

    [Header("Animation settings")]
    [SerializeField] private float _defaultWaweSpeed;
    [SerializeField] private float _startWaweSpeed;
    [SerializeField] private float _defaultTiling;
    [SerializeField] private float _startTiling;

    [SerializeField] private float _karmaIncreaseSpeed;
    
    private Coroutine _karmaCoroutine;

    private void Awake()
    {
        // Copying the material keeps shader changes on this instance from reaching other users of
        // the shared material asset. OnDestroy frees that copy.
        _line.material = new Material(_line.material);
    }

    private void OnDestroy()
    {
        Destroy(_line.material);
    }

    public void SetValue(float karma)
    {
        if(_karmaCoroutine != null)
        {
            StopCoroutine(_karmaCoroutine);
        }

        _karmaCoroutine = StartCoroutine(SetLineByAnimation(karma));
    }

    private IEnumerator SetLineByAnimation(float karma)
    {
        // The animation begins one frame after SetValue is called.
        yield return null;
        Material material = _line.material;

        material.SetFloat("_Karma", 0);
        material.SetFloat("_Speed", _startWaweSpeed);

        float tempKarma      = 0;
        float tempWaweSpeed  = _startWaweSpeed;
        float tempTiling     = _startTiling;

        var waweSpeedDiff  = _startWaweSpeed - _defaultWaweSpeed;
        // Rates are scaled so wave speed and tiling reach their defaults as the count reaches the
        // target. With start speed 5, default 1, increase speed 20 and karma 80, the count takes 4
        // seconds and speed drops by 4·20/80 = 1 per second, landing on 1.
        var waweSpeedIncreaseSpeed = waweSpeedDiff * _karmaIncreaseSpeed / karma;

        var tilingDiff = _defaultTiling - _startTiling;
        var tilingIncreaseSpeed = tilingDiff * _karmaIncreaseSpeed / karma;

        // With a target of zero or less the loop never runs, and only the final label is written.
        while (tempKarma < karma)
        {
            tempKarma += Time.deltaTime * _karmaIncreaseSpeed;
            // Clamping makes the last step land exactly on the target instead of overshooting it.
            if (tempKarma > karma) tempKarma = karma;

            _text.text = tempKarma.ToString("F1") + " %";

            material.SetFloat("_Karma", tempKarma);

            tempWaweSpeed -= Time.deltaTime * waweSpeedIncreaseSpeed;
            if (tempWaweSpeed < _defaultWaweSpeed) tempWaweSpeed = _defaultWaweSpeed;

            material.SetFloat("_Speed", tempWaweSpeed);

            tempTiling += Time.deltaTime * tilingIncreaseSpeed;
            if (tempTiling > _defaultTiling) tempTiling = _defaultTiling;

            material.SetFloat("_Tiling", tempTiling);

            yield return null;
        }

        // The final label uses default number formatting rather than the one-decimal format used
        // while counting.
        _text.text = tempKarma.ToString() + " %";
    }
}
