/*
 * Runs the arena floor: it shrinks the field's X and Z scale over a round and drops breakable
 * parts one at a time on a fixed schedule. Init must run once before Reset, caching the parts and
 * parsing connectionSource into a neighbour graph. Reset restores every part and sets the
 * schedule. UpdateStatus and UpdateStatusForBreak advance by Time.deltaTime, so they are called
 * each frame. Each chosen part keeps the unbroken parts connected through the graph, flashes red
 * twice and then falls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HyperCasual;
using UnityEngine;

public class Field : MonoBehaviour {
    [SerializeField]
    Transform SpawnPointParent;
    [SerializeField]
    Transform BreakablePartParent;

    /// <summary>
    /// 崩れられる破片をindexで取得できる
    /// 内部アクセス用.
    /// </summary>
    List<Transform> BreakableParts = new List<Transform>();

    /// <summary>
    /// Holds one comma-separated list of neighbour indices per breakable part, in child order, such
    /// as "1,3". Its length sizes checkList, and its indices address BreakableParts and coroutines,
    /// so the counts must match.
    /// </summary>
    [SerializeField]
    string[] connectionSource;

    /// <summary>
    /// 時間が経った時に崩れるものが無かったら別に進むことにする.
    /// </summary>
    float timer = 0f;
    /// <summary>
    /// 現在崩れたものの数(index)
    /// </summary>
    int currentIndex = 0;
    /// <summary>
    /// 一回ずつ崩れる時度に迎えるのか
    /// </summary>
    float breakPerTime = 0f;

    /// <summary>
    /// 外から扱いやすいように
    /// </summary>
    public Transform[] SpawnPoints {
        get {
            // The array is built once, on first access, from SpawnPointParent's children; later
            // changes to the children are not picked up.
            if (spawnPoints == null) {
                int childCount = SpawnPointParent.childCount;
                spawnPoints = new Transform[childCount];

                for (int i = 0; i < childCount; i++) {
                    spawnPoints[i] = SpawnPointParent.GetChild(i);
                }
            }

            return spawnPoints;
        }
    }

    #region Private Field
    /// <summary>
    /// スポーンポイント.
    /// </summary>
    private Transform[] spawnPoints;

    Coroutine[] coroutines;

    bool[] checkList;

    int[][] connections;
    #endregion

    #region MonoBehaviour LifeCycle Methods
    public void Init() {
        for (var i = 0; i < BreakablePartParent.childCount; i++) {
            BreakableParts.Add(BreakablePartParent.GetChild(i));
        }

        coroutines = new Coroutine[BreakablePartParent.childCount];
        checkList = new bool[connectionSource.Length];

        connections = new int[connectionSource.Length][];

        for (var i = 0; i < connectionSource.Length; i++) {
            // int.Parse throws on any entry that is not a plain list of integers.
            connections[i] = connectionSource[i].Split(',').Select(int.Parse).ToArray();
        }
    }
    #endregion

    public void Reset() {
        transform.localScale = Vector3.one;

        foreach (var bc in BreakableParts) {
            // DOKill stops any fall or colour tween still running on the part before its pose and
            // colours are restored.
            bc.DOKill();
            bc.localPosition = Vector3.zero;
            bc.localRotation = Quaternion.identity;

            // 見た目以外に色はColor1の色を変えているので変更したら戻していく.
            foreach (var mat in bc.GetComponent<MeshRenderer>().materials) {
                mat.DOKill();
                mat.color = Color.white;
            }

            // レイヤーも戻す.
            bc.gameObject.layer = LayerMask.NameToLayer("FieldCollider");
        }

        timer = 0f;
        // For example, a TimeofOnePlay of 60 with 20 parts gives a break slot every 3 seconds.
        breakPerTime = FieldManager.Instance.TimeofOnePlay
                       / BreakableParts.Count;

        for (var i = 0; i < coroutines.Length; i++) {
            if (coroutines[i] != null) {
                StopCoroutine(coroutines[i]);

                coroutines[i] = null;
            }
        }

        for (var x = 0; x < checkList.Length; x++) {
            checkList[x] = false;
        }

        currentIndex = 0;
    }

    public void UpdateStatus() {
        if (transform.localScale.x < 0.250f) {
            return;
        }

        // The scale shrinks by 1/TimeofOnePlay per second on X and Z. Starting from 1, it passes
        // 0.25 at three quarters of the round (45 s of 60) and then stops.
        transform.localScale -=
            new Vector3(1f, 0f, 1f)
            / FieldManager.Instance.TimeofOnePlay
            * Time.deltaTime;
    }

    public void UpdateStatusForBreak() {
        timer += Time.deltaTime;

        // For example, a breakPerTime of 3 and a timer of 7 gives slot 2. A part breaks only when
        // the slot advances, at most one per frame, and slots stop at Count, so up to Count-1
        // parts break.
        var current = Mathf.FloorToInt(timer / breakPerTime);

        if (current >= BreakableParts.Count) {
            return;
        }

        if (current > currentIndex) {
            var idx = selectRandomIndex(checkList, connections);

            if (idx < 0) {
                Debug.LogError("yavai");
                return;
            }

            coroutines[idx] = StartCoroutine(BreakPart(idx));

            checkList[idx] = true;
            // BreakingField is outside the AI's normalMask, so AI floor probes treat the part as
            // gone as soon as it is chosen.
            BreakableParts[idx].gameObject.layer = LayerMask.NameToLayer("BreakingField");
        }

        currentIndex = current;
    }

    /// <summary>
    /// Flashes both materials red-grey and back twice at 0.6 s per step, so the part falls 2.4 s
    /// after selection. The part needs at least two materials.
    /// </summary>
    IEnumerator BreakPart(int idx) {
        BreakableParts[idx].position -= Vector3.up * 0.01f;
        
        var part = BreakableParts[idx].GetComponent<MeshRenderer>();

        part.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        part.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);

        part.materials[0].DOColor(Color.white, 0.6f);
        part.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);

        part.materials[0].DOColor(Color.red + Color.gray, 0.6f);
        part.materials[1].DOColor(Color.red + Color.gray, 0.6f);
        yield return new WaitForSeconds(0.6f);

        part.materials[0].DOColor(Color.white, 0.6f);
        part.materials[1].DOColor(Color.white, 0.6f);
        yield return new WaitForSeconds(0.6f);

        // Tweens the part to world Y -20 over 4 s, accelerating. Reset kills this tween and
        // restores the local position.
        BreakableParts[idx].DOMoveY(-20f, 4f).SetEase(Ease.InQuad);
        coroutines[idx] = null;
    }

    /// <summary>
    /// Scans the parts from a random start, wrapping around, for an unbroken part whose removal
    /// still lets one search reach every other unbroken part. For each candidate it copies the
    /// broken flags, marks the candidate, seeds a breadth-first search from the candidate's first
    /// unmarked neighbour and floods from there. If every flag ends true, the candidate is
    /// returned. When no part qualifies, it returns -1.
    /// </summary>
    static int selectRandomIndex(bool[] brokenFlags, int[][] connections) {
        var startIdx = UnityEngine.Random.Range(0, brokenFlags.Length);

        for (var i = 0; i < brokenFlags.Length; i++) {
            var current = (startIdx + i) % brokenFlags.Length;

            if (brokenFlags[current]) {
                continue;
            }

            var queue = new Queue<int>();

            var currentChecked = new bool[brokenFlags.Length];

            for (var j = 0; j < brokenFlags.Length; j++) {
                currentChecked[j] = brokenFlags[j];
            }

            currentChecked[current] = true;

            // Only one neighbour seeds the search, and the remaining unbroken parts must be
            // reached from it, so a candidate that would split them is rejected. A candidate whose
            // neighbours are all broken passes only if it is the last unbroken part.
            for (var j = 0; j < connections[current].Length; j++) {
                var next = connections[current][j];

                if (currentChecked[next]) {
                    continue;
                }

                currentChecked[next] = true;

                queue.Enqueue(next);

                break;
            }

            while (queue.Count != 0) {
                var node = queue.Dequeue();

                for (var j = 0; j < connections[node].Length; j++) {
                    var next = connections[node][j];

                    if (currentChecked[next]) {
                        continue;
                    }

                    currentChecked[next] = true;

                    queue.Enqueue(next);
                }
            }

            var allReached = true;

            for (var j = 0; j < currentChecked.Length; j++) {
                allReached &= currentChecked[j];
            }

            if (allReached) {
                return current;
            }
        }

        return -1;
    }
}
