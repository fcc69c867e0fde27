/*
 * Spawns enemies for a battle stage. WaveInit reads the active stage's wave info and starts one of
 * two modes. The first runs scripted sections in order and then calls BattleManager.LastWave. The
 * second is an endless survival loop whose difficulty grows by step, tier and cycle. Both modes
 * create enemies through the Spawning(cc, isBoss) coroutine. Start caches BattleManager's spawn
 * spread, so spawning should begin after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WaveHandler : MonoBehaviour
{
    public float m_spawnPos;

    public WaveInfo m_ActiveWave;

    public GameObject spawnEffect;



    private float m_minSpawnSpread;
    private float m_maxSpawnSpread;

    public int CurrentWave { get; private set; }

    BattleManager battleManager;

    GameLibrary gameLibrary;



    void Start()
    {
        gameLibrary = GameManager.Instance.gameLibrary;

        battleManager = BattleManager.Instance;
        m_minSpawnSpread = battleManager.m_minSpawnSpread;
        m_maxSpawnSpread = battleManager.m_maxSpawnSpread;
    }

    public void WaveInit (bool survival) {
        m_ActiveWave = GameManager.Instance.ActiveStageData.waveInfo;
        CurrentWave = 0;

        if (survival) {
            StartCoroutine(InfiniteSpawning());
        } else {
            StartCoroutine(Spawning());
        }
    }

    IEnumerator Spawning()
    {
        // Each section waits its own delay, then spawns every enemy entry m_Count times, with
        // random 0.2 to 0.8 second gaps.
        while (CurrentWave < m_ActiveWave.m_WaveSection.Length)
        {
            WaveSection ws = m_ActiveWave.m_WaveSection[CurrentWave];
            yield return new WaitForSeconds(ws.m_Delay);

            for (int j = 0; j < ws.waveEnemy.Length; j++)
            {
                for (int k = 0; k < ws.waveEnemy[j].m_Count; k++)
                {

                    StartCoroutine(Spawning(ws.waveEnemy[j].construct, false));

                    yield return new WaitForSeconds(Random.Range(0.2f, 0.8f));
                }
            }

            CurrentWave++;
        }


        battleManager.LastWave();
    }

    IEnumerator InfiniteSpawning () 
    {
        int tier = 1,
            exp = 0,
            spawnNumber = 1,
            spawnType = 1;

        int step = 1;
        int cycle = 1;

        float segments = 20;

        BGMHandler bgm = GameManager.Instance.bGMHandler;
        bgm.ChangeBGM(2, true);

        yield return new WaitForSeconds(5f);

        while (true) {

            // A tier lasts 20 × tier steps (20, 40 or 60). After tier 3 it wraps back to 1 and the
            // cycle count rises.
            if (step > segments * tier) {
                step = 1;
                tier += 1;

                if (tier > 3) {
                    tier = 1;
                    cycle++;
                }
            }

            // Step 1 always yields 0 experience. For tier 1, cycle 1 and step 2, it gives 1 ×
            // RoundToInt(2 × 1 × 4096 / 19) = 431.
            exp = (step - 1) * Mathf.RoundToInt((1 + tier) * Mathf.Pow(tier, 2 + cycle) * (1024 * Mathf.Pow(2, cycle + tier) / (segments * tier - (step - 1))));

            CurrentWave++;

            spawnNumber = Mathf.Clamp(Mathf.CeilToInt(step / 4f) * cycle, 1, 50);

            // Step never exceeds 60, so this stays at or below the enemy list length. For example,
            // step 30 with four enemy types gives 2.
            spawnType = Mathf.CeilToInt(m_ActiveWave.m_waveEnemy.Length * (step / (segments * 3)));

            yield return new WaitForSeconds(Mathf.Clamp(Random.Range(0.1f, 6f) * (step / (8f * tier * cycle)), 2f, 12f));

            for (int i = 0; i < spawnType; i++) {
                CharacterConstruct cc = new CharacterConstruct(false, m_ActiveWave.m_waveEnemy[i], tier, exp, new List<int> { 0 }, 0);

                // Later enemy types come in halved numbers: with spawnNumber 5, type 0 gets 5,
                // type 1 gets 3 and type 2 gets 2.
                for (int j = 0; j < Mathf.CeilToInt(spawnNumber / Mathf.Pow(2, i)); j++) {
                    StartCoroutine(Spawning(cc, false));

                    yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
                }

                yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
            }
            
            if (step % 10 == 0) {
                bgm.ChangeBGM(3, true);
                for (int i = 0; i < cycle; i++) {
                    // Every tenth step spawns one boss per cycle. The boss index rises with step
                    // and is clamped into the boss array.
                    StartCoroutine(Spawning(new CharacterConstruct(
                        false, 
                        m_ActiveWave.m_Boss[(int)Mathf.Clamp(Mathf.FloorToInt((step / 10) - 1) / (1 + 0.4f * tier), 0, m_ActiveWave.m_Boss.Length - 1)], 
                        tier, 
                        exp * tier * cycle * 16, 
                        new List<int> { 0 }, 
                        0
                    ), true));
                }
            }

            // The special enemy is picked further along its list as the step nears the end of the
            // tier.
            if (BattleUtility.Critical(10f) || step % 10 == 0) {
                CharacterConstruct cc = new CharacterConstruct(false, m_ActiveWave.m_specialEnemy[Mathf.RoundToInt((m_ActiveWave.m_specialEnemy.Length - 1) * (step / (segments * tier)))], tier, exp, new List<int> { 0 }, 0);

                int numb = step % 10 == 0 ? Random.Range(1, 3) : 1;

                for (int i = 0; i < numb; i++) {
                    StartCoroutine(Spawning(cc, false));

                    yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));
                }
            }

            if (step % 5 == 0) {
                // Every fifth step pauses until no enemies remain, then rests 2 to 6 seconds. On
                // tenth steps it also restores the normal music.
                yield return new WaitUntil(() => battleManager.enemies.Count == 0);

                if (step % 10 == 0) bgm.ChangeBGM(2, true);
                yield return new WaitForSeconds(Random.Range(2f, 6f));
            }

            step++;
        }
    }


    public void Spawn (CharacterConstruct cc, bool isBoss) {
        StartCoroutine(Spawning(cc, isBoss));
    }

    IEnumerator Spawning(CharacterConstruct cc, bool isBoss)
    {
        // Each enemy appears 0 to 4 units past m_spawnPos, at a random height within the cached
        // spread.
        Vector3 spawnPoint = new Vector3(m_spawnPos + Random.Range(0f, 4f), Random.Range(m_minSpawnSpread, m_maxSpawnSpread), 0);
        Character enemy = Instantiate(GameManager.Instance.gameLibrary.GetCharacterData(cc).CharacterPrefab, spawnPoint, Quaternion.identity).GetComponent<Character>();


        foreach (SpriteRenderer sr in enemy.GetComponentsInChildren<SpriteRenderer>()) {
            // Sorting order is the absolute value of floor(-y × 100), so y = -1.5 gives 150.
            sr.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-enemy.transform.position.y * 100));
        }

        // Init and InitEnemy run half a second after the prefab is placed, in that order.
        yield return new WaitForSeconds(0.5f);

        enemy.Init(cc);
        enemy.InitEnemy(isBoss);
    }
}
