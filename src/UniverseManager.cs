/*
 * Exposes inspector-assigned Earth and Moon controllers through a static Instance; each Awake
 * overwrites it, so the latest wins.
 */
using UnityEngine;

public class UniverseManager : MonoBehaviour
{
	public static UniverseManager Instance { get; private set; }

	[SerializeField] private EarthController _earth;
	[SerializeField] private MoonController _moon;
	public EarthController Earth { get { return _earth; } }
	public MoonController Moon { get { return _moon; } }

	void Awake()
    {
		Instance = this;
    }
}
