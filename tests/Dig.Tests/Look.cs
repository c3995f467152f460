using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>What the menus show, read by object name, and the presses that drive them.</summary>
    internal static class Look
    {
        public static bool Shown(string name)
        {
            return Host.Find(name).activeInHierarchy;
        }

        public static string Sprite(string name)
        {
            return Host.Find(name).GetComponent<tk2dBaseSprite>().spriteName;
        }

        public static string Text(string name)
        {
            return Host.Find(name).GetComponent<TextMeshPro>().text;
        }

        /// <summary>The level page on screen: the one brought to x = 0.</summary>
        public static int Page()
        {
            return Enumerable.Range(0, 6).Single(i => Host.Find("LevelPage" + i).transform.localPosition.x == 0f);
        }

        public static bool OnLevelSelect()
        {
            return Host.Find("MainMenu").transform.localPosition == Vector3.zero;
        }

        /// <summary>Stars showing on a level button, or -1 while its lock shows.</summary>
        public static int Stars(int level)
        {
            Transform button = Host.Find("LevelButton_" + level).transform;
            if (button.Find("Lock").gameObject.activeSelf)
                return -1;
            return new[] { "Star1", "Star2", "Star3" }.Count(s => button.Find(s).gameObject.activeSelf);
        }

        public static void Tap(string name)
        {
            Assert.True(Host.Press(name), name);
            Host.RunSeconds(0.5f);
        }

        public static void Back()
        {
            Host.PressKey(KeyCode.Escape);
            Host.RunSeconds(0.5f);
        }

        public static void Clean()
        {
            Assert.True(Fresh.Errors.Count == 0, string.Join("\n", Fresh.Errors));
        }

        /// <summary>Levels 1 to completed have stars (1 to 3 by level), the level after is open.</summary>
        public static void Progress(int completed)
        {
            for (int i = 1; i <= 72; i++)
            {
                Utils.playerSave.LevelData[i].Stars = i <= completed ? i % 3 + 1 : 0;
                Utils.playerSave.LevelData[i].Unlocked = i <= completed + 1;
            }
        }
    }
}
