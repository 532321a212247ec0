/*
 * Swaps a set of images to hover sprites while the pointer is over the object and back when it
 * leaves. Images and sprites are paired by index, and only the first min(images, sprites) pairs
 * are touched; e.g. 3 images and 2 sprites change images 0 and 1.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class SaveSpriteSwitch : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
  {
    [SerializeField] private List<Image> _images;
    [SerializeField] private List<Sprite> _overrideSprites;


    public void OnPointerEnter(PointerEventData eventData)
    {
      for (var i = 0; i < Math.Min(_images.Count, _overrideSprites.Count); i++)
      {
        _images[i].overrideSprite = _overrideSprites[i];
      }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      for (var i = 0; i < Math.Min(_images.Count, _overrideSprites.Count); i++)
      {
        // Clearing overrideSprite makes each image show its own sprite again.
        _images[i].overrideSprite = null;
      }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      for (var i = 0; i < Math.Min(_images.Count, _overrideSprites.Count); i++)
      {
        _images[i].overrideSprite = _overrideSprites[i]; // Force initial sprite, because after click it will hide unexpectedly
      }
    }
  }
}
