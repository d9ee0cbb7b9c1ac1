/*
 * Drives a non-player character by issuing rhythm commands at random intervals. StepOneFrame is
 * called each frame and acts only while the battle is running, the AI is enabled and
 * GameBattle.now has reached nextTime. Each cycle walks four directions, taking two from each of
 * two pairs and alternating between the pairs, with two random waits that alternate. Enable resets
 * the cycle so the first command goes out on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class CharacterAI : MonoBehaviour
    {
        private ExternalCharacter owner;
        private List<Character.Direction> walkDirs = new List<Character.Direction>();
        /// <summary>
        /// GameBattle.now value at which the next command is due.
        /// </summary>
        private long nextTime;
        private int nowIndex;
        private long walktime1;
        private long walktime2;
        private bool AiEnabled;

        void Start()
        {
            owner = gameObject.GetComponent<ExternalCharacter>();
        }

        public void StepOneFrame()
        {
            if (!GameBattle.Instance.isGaming || !owner)
            {
                return;
            }

            if (AiEnabled && GameBattle.now >= nextTime)
            {
                DoUpdate();
            }
        }

        void DoUpdate()
        {
            if (walkDirs.Count == 0)
            {
                int i = BattleRandom.GetRandom().Next(2);
                // i decides which of directions 3 and 1 comes first, and ii does the same for 0
                // and 2. order then interleaves the two pairs, so each cycle alternates between
                // them.
                Character.Direction first = (Character.Direction)((i == 0 ? 3 : 1));
                Character.Direction second = (Character.Direction)((i == 0 ? 1 : 3));

                int ii = BattleRandom.GetRandom().Next(2);
                Character.Direction fir = (Character.Direction)((ii == 0 ? 0 : 2));
                Character.Direction seco = (Character.Direction)((ii == 0 ? 2 : 0));

                int order = BattleRandom.GetRandom().Next(2);
                if (order == 0)
                {
                    walkDirs.Add(first);
                    walkDirs.Add(fir);
                    walkDirs.Add(second);
                    walkDirs.Add(seco);
                }
                else
                {
                    walkDirs.Add(fir);
                    walkDirs.Add(first);
                    walkDirs.Add(seco);
                    walkDirs.Add(second);
                }
                
                // Random.Next(600, 3000) gives 600 to 2999, in the same units as GameBattle.now.
                walktime1 = (long)BattleRandom.GetRandom().Next(600, 3000);
                walktime2 = (long)BattleRandom.GetRandom().Next(600, 3000);
                nowIndex = 0;
            }

            CommandRhythm cmd = new CommandRhythm(owner.roleId);
            cmd.dir = walkDirs[nowIndex];
            cmd.level = MusicStepManager.ClickLevelType.Click_Excellent;
            // Unlike player commands, every AI command uses a fixed beat number and always creates
            // a click cube.
            cmd.stepCount = 1;//节拍Id必须从1开始
            cmd.comframe = GameBattle.currentFrame + 1;
            cmd.CreatClickCube = true;
            cmd.rolePos = owner.posLocal;
            GameBattle.AddCommand(cmd);

            // Steps at even indices wait walktime1 and steps at odd indices wait walktime2.
            nextTime = GameBattle.now + (nowIndex % 2 == 0 ? walktime1 : walktime2);
            nowIndex++;
            if (nowIndex >= walkDirs.Count)
            {
                // Emptying the list makes the next DoUpdate build a fresh cycle with new random
                // choices.
                walkDirs.Clear();
            }
        }

        public void Enable()
        {
            walkDirs.Clear();
            nextTime = GameBattle.now;
            AiEnabled = true;
        }

        public void Disable()
        {
            AiEnabled = false;
        }
    }
}
