/*
 * Replaces the Slider's move handling along its own axis with fixed steps of normalizedValue, so
 * keyboard and gamepad input moves through navigationSteps evenly spaced positions. A move across
 * the axis, MoveDirection.None, or any move while the slider is inactive or not interactable goes
 * to the base Slider.OnMove instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Unity標準のSliderを継承し、水平方向の入力で段階型の挙動を実現するクラス。
/// </summary>
public class CustomStepSlider : Slider
{
    /// <summary>
    /// This counts positions including both ends. With 16 the step is 1/15 ≈ 0.0667, so 15 presses
    /// go from 0 to 1. The range keeps the divisor at least 1.
    /// </summary>
    [Tooltip("ゲームパッドやキーボードで操作した際の段階数を設定します。")]
    [Range(2, 20)]
    public int navigationSteps = 16;

    /// <summary>
    /// キーボード（矢印キー/WASD）やゲームパッドの十字キー・スティックによる移動入力をオーバーライドし、段階的な値操作に置き換えます。
    /// </summary>
    public override void OnMove(AxisEventData eventData)
    {
        if (!IsActive() || !IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }

        switch (eventData.moveDir)
        {
            case MoveDirection.Left:
            case MoveDirection.Right:
                if (direction == Direction.LeftToRight || direction == Direction.RightToLeft)
                {
                    // Example: navigationSteps 5 gives a stepSize of 0.25, so the positions are 0,
                    // 0.25, 0.5, 0.75 and 1.
                    float stepSize = 1f / (navigationSteps - 1);
                    float deltaChange;

                    // For RightToLeft the sign is flipped, so Right lowers the value and the
                    // handle still moves to the right on screen.
                    if (direction == Direction.LeftToRight)
                        deltaChange = eventData.moveDir == MoveDirection.Right ? stepSize : -stepSize;
                    else
                        deltaChange = eventData.moveDir == MoveDirection.Right ? -stepSize : stepSize;

                    // The Slider maps this into minValue..maxValue with clamping, so a press at
                    // either end leaves the value unchanged.
                    normalizedValue += deltaChange;
                }
                else
                {
                    base.OnMove(eventData);
                }
                break;

            case MoveDirection.Up:
            case MoveDirection.Down:
                // Mirrors the horizontal case. For TopToBottom, Up lowers the value so that the
                // handle moves upward.
                if (direction == Direction.BottomToTop || direction == Direction.TopToBottom)
                {
                    float stepSize = 1f / (navigationSteps - 1);
                    float deltaChange;

                    if (direction == Direction.BottomToTop)
                        deltaChange = eventData.moveDir == MoveDirection.Up ? stepSize : -stepSize;
                    else
                        deltaChange = eventData.moveDir == MoveDirection.Up ? -stepSize : stepSize;

                    normalizedValue += deltaChange;
                }
                else
                {
                    base.OnMove(eventData);
                }
                break;

            default:
                base.OnMove(eventData);
                break;
        }
    }
}
