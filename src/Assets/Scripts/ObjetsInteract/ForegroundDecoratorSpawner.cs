/*
 * The decoration is spawned when the level parameters load, and again each time IDDecorator takes
 * a new value: the old instance is destroyed immediately, then the new one is instantiated as a
 * child placed at the spawner's local origin. Editor copy is always refused.
 */
using UnityEngine;

// The foreground counterpart of ScreenBackgroundSpawner: shows, over its cell, the decoration IDDecorator
// of the prefab's Decorators list (the index cycles through the list like IDBackground).
public class ForegroundDecoratorSpawner : ActorBaseRegister {
    public GameObject[] Decorators;

    [HideInInspector][SerializeField] protected int m_IDDecorator = 0;

    protected GameObject m_decorator = null;

    [BtmEditorData("IDDecorator")]
    public int IDDecorator {
        get { return m_IDDecorator; }
        // Setting the same value does nothing. Out-of-range values wrap only one way each: with 3
        // decorators, -1 gives 2 and 3 gives 0, but 7 also gives 0, not 1.
        set {
            if (m_IDDecorator != value) {
                int count = Decorators.Length;
                if (value < 0) {
                    m_IDDecorator = count - 1;
                } else if (value >= count) {
                    m_IDDecorator = 0;
                } else {
                    m_IDDecorator = value;
                }

                _onDecoratorIDchanged();
            }
        }
    }

    public override bool CanDoEditorCopyFrom(int _li, int _co) {
        return false;
    }

    public override void OnParamLoaded() {
        _spawnDecorator();
    }

    protected void _onDecoratorIDchanged() {
        if (m_decorator != null) {
            UnityEngine.Object.DestroyImmediate(m_decorator);
            m_decorator = null;
        }

        _spawnDecorator();
    }

    protected void _spawnDecorator() {
        // This guard keeps a second instance from stacking up; only _onDecoratorIDchanged clears
        // the field before spawning again.
        if (m_decorator != null) return;

        m_decorator = UnityEngine.Object.Instantiate(Decorators[m_IDDecorator]) as GameObject;
        m_decorator.transform.parent = this.gameObject.transform;
        m_decorator.transform.localPosition = Vector3.zero;
    }

    protected override void _recomputeDepthPositionning() {
    }
}
