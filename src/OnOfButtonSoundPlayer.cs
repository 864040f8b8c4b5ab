/*
 * Plays a toggle sound on each click of _button. The clip is chosen from the current _isActive
 * flag, which then flips, so clicks alternate between the two clips. Set the flag in the inspector
 * to match the button's starting state.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnOfButtonSoundPlayer : MonoBehaviour
{
    [SerializeField] private Button _button;
    // onかどうか
    [SerializeField] private bool _isActive;

    [SerializeField] private AudioClip _activateSound;
    [SerializeField] private AudioClip _inactivateSound;
    [SerializeField] private AudioSource _audioSource;

    private void Awake()
    {
        _button.onClick.AddListener(OnClicked);
    }

    private void OnClicked()
    {
        _audioSource.clip = _isActive ? _inactivateSound : _activateSound; // onのときはoffに、offのときはonにする
        _audioSource.Play(); // 効果音を再生
        _isActive = !_isActive; //onとofを切り替える
    }
}
