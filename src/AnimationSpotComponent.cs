using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

/// <summary>
/// Компонент, который устанавливается на эмбиент-анимации в игре.
/// GatheringPlace "гвоздь", к которому прикреплён эмбиент.
/// Activity описывает действия стоуни, которые должны быть для применения анимации.
/// </summary>
public class AnimationSpotComponent : MonoBehaviour
{
    public string ActivityType = "default";
    public string Activity;
    public int UpgradeLevel;
    public bool AnimationSlave; // Анимация, которая стартует вместе со своим "мастером".
    private bool _occupied;

    public GatheringPlaceModule GatheringPlace { get; set; }
    public bool Occupied
    {
        get
        {
            return _occupied;
        }
        set
        {
            // Setting the same value again returns early, so a repeated release never clears
            // Stonie a second time.
            if (_occupied == value) return;

            _occupied = value;
            // Without a GatheringPlace the flag changes but Stonie is kept even when the spot is
            // freed.
            if (null == GatheringPlace) return;
            if (!value) Stonie = null;
        }
    }

    public GameEntity Stonie { get; set; }
    public Vector3 Position { get { return transform.position; } }
    public Vector3 LookAtPosition { get { return transform.position + transform.forward; } }

    /// <summary>
    /// A disabled spot always reads as free, so it is released when its object is switched off.
    /// </summary>
    void OnDisable()
    {
        Occupied = false;
    }
}
