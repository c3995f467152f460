/*
 * Builds pieces of the level-play scene for tests. Play sets the shared Utils.gameState from a
 * level definition, and Load registers and loads a scene named GameScene from a build callback.
 * The other helpers create enemies, ground tiles and spawn entries, or read a label's text. Play
 * must be called before Enemy, because Enemy adds to the current game state's ActiveEnemies.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using StandIn;
using Dig.Common;
using Dig.Example;

namespace Dig.Tests
{
    /// <summary>The level-play scene's objects, built as that scene would hold them.</summary>
    public static class GameObjects
    {
        public static GameState Play(LevelDefinition level)
        {
            Utils.gameState = new GameState(level);
            return Utils.gameState;
        }

        public static void Load(Action build)
        {
            Host.RegisterScene("GameScene", build);
            Host.LoadScene("GameScene");
        }

        public static EnemyScript Enemy(double hitPoints, float x, float y = 0f)
        {
            EnemyScript enemy = null;
            // The enemy is created inside Host.Build and captured through the local variable, then
            // registered with the game state outside the callback.
            Host.Build(() =>
            {
                enemy = SceneKit.Add<EnemyScript>(SceneKit.Node("Enemy"));
                enemy.HitPoints = hitPoints;
                enemy.transform.position = new Vector3(x, y, 0f);
            });
            Utils.gameState.ActiveEnemies.Add(enemy);
            return enemy;
        }

        public static GroundTileScript Tile(int x, Vector3 position, GameObject parent = null)
        {
            GroundTileScript tile = SceneKit.Add<GroundTileScript>(SceneKit.Node("Tile" + x, parent));
            tile.X = x;
            tile.transform.localPosition = position;
            return tile;
        }

        public static string Shown(Localize label)
        {
            return label.GetComponent<TextMeshPro>().text;
        }

        public static EnemySpawnData Spawn(LevelDefinition level, Utils.EnemyType type, int groundLevel, int count, float delay = 0f)
        {
            EnemySpawnData spawn = new EnemySpawnData { EnemyType = type, GroundLevel = groundLevel, EnemyCount = count, StartDelay = delay };
            // The spawn is appended to the level's list and also returned, so callers can still
            // change it after it has been added.
            level.EnemySpawns.Add(spawn);
            return spawn;
        }
    }
}
