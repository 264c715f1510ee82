/*
 * Reads commands from standard input and turns each one into engine frames. It builds the scene
 * once. "tap X Y" presses the pointer at a screen pixel for one frame, "wait N" runs N frames, and
 * "show" prints a snapshot of the labels, timer bar, hole, game-over panel, pop frame, motion
 * streak and every active girl. Blank lines are skipped, any other line prints the usage, and the
 * loop ends when ReadLine returns null at the end of input.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the engine's part: loads the scene, then runs frames on typed commands until the input ends.
/// </summary>
public static class Program {

    public static void Main() {
        GirlsCache cache = Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "tap") {
                // float.Parse uses the current culture and throws on text that is not a number,
                // which ends Main.
                Tap(float.Parse(words[1]), float.Parse(words[2]));
            } else if (words.Length == 2 && words[0] == "wait") {
                // A count of zero or less runs no frame; "wait 66" runs 66 frames of 1/60 s each.
                for (int i = int.Parse(words[1]); i > 0; i--) {
                    EngineLoop.Frame();
                }
            } else if (words.Length == 1 && words[0] == "show") {
                Console.Write(Show(cache));
            } else if (words.Length > 0) {
                Console.WriteLine("commands: tap X Y, wait N, show");
            }
        }
    }

    /// <summary>
    /// Presses the pointer at screen pixel (x, y) for one frame, then releases it.
    /// </summary>
    public static void Tap(float x, float y) {
        Input.SetPress(true, new Vector3(x, y, 0f));
        EngineLoop.Frame();
        // The release comes after the frame, so that frame sees the press begin and the next frame
        // already sees it released; a tap therefore costs exactly one frame.
        Input.SetPress(false, new Vector3(x, y, 0f));
    }

    public static string Show(GirlsCache cache) {
        MainGameScript main = MainGameScript.Instance;
        Vector3 streak = cache.MotionObject.transform.position;
        StringBuilder text = new StringBuilder();
        text.AppendLine("labels: " + string.Join(" | ", cache.levelLabel.text, cache.girlsLabel.text, cache.centeComboLabel.text, cache.FiveComboLabel.text, cache.FreqLabel.text, cache.HolePosLabel.text));
        // The bar's x scale is the remaining gauge, from 1 (full) to 0, printed to three decimals.
        text.AppendLine("timer " + main.timer.timerBar.transform.localScale.x.ToString("0.000"));
        text.AppendLine("hole " + main.hole.transform.position.y);
        text.AppendLine("gameover " + (main.GOPanel.activeSelf ? "on" : "off"));
        text.AppendLine("popframe " + cache.PopFrame.spriteName + " " + cache.PopFrame.transform.position.x);
        text.AppendLine("streak " + streak.x + " " + streak.y + " " + streak.z);
        // foreach walks the two-dimensional GirlsArray row by row; AppendGirl prints only active
        // girls, including those still fading after a tap.
        foreach (tk2dSpriteAnimator girl in cache.GirlsArray) {
            AppendGirl(text, girl);
        }
        foreach (tk2dSpriteAnimator girl in cache.RareGirlsList) {
            AppendGirl(text, girl);
        }
        return text.ToString();
    }

    private static void AppendGirl(StringBuilder text, tk2dSpriteAnimator girl) {
        if (girl.gameObject.activeSelf) {
            text.AppendLine("girl " + girl.tag + " " + girl.transform.position.x + " " + girl.transform.position.y);
        }
    }
}
