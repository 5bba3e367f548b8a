/*
 * Implements a laser mirror block whose orientation, one of four corner values, sets its sprite
 * animations, the two beam directions it accepts and a 4-bit glass mask. _updateAnim is where the
 * orientation becomes both visuals and the input pair that Reflect reads, and both the Direction
 * setter and Start call it. Reflect turns a beam that arrives along one input direction into the
 * negation of the other. It returns false while the block is not standing or is shaking, unless
 * state is ignored. The glass mask then decides which sides may stick to glass, iron or another
 * mirror, and whether a magnet may attract the block.
 */
using UnityEngine;

public class BtmBlockLaserMirror : BtmBlockBase
{
    /// <summary>
    /// LeftTop is 0, and the others follow as 1 to 3.
    /// </summary>
    public enum eMirrorDirection
    {
        LeftTop = 0,
        LeftBottom,
        RightTop,
        RightBottom,
    }
    
    private const string AnimLeftTop = "LeftTop";
    private const string AnimLeftBottom = "LeftBottom";
    private const string AnimRightTop = "RightTop";
    private const string AnimRightBottom = "RightBottom";
    private const string GlassSuffix = "Glass";
    
    /// <summary>
    /// Writing this field directly skips _updateAnim. The Direction setter is the path that keeps
    /// the visuals and input directions in step.
    /// </summary>
    public eMirrorDirection m_direction = eMirrorDirection.LeftTop;
    [BtmEditorData("Direction")]
    public       eMirrorDirection Direction {
        get { return m_direction; }
        set { 
            if (value != m_direction) { 
                m_direction = value;
                _updateAnim(); 
            }
        }
    }
    
    public tk2dAnimatedSprite       FrontSprite = null;
    public tk2dAnimatedSprite       BackSprite = null;
    
    public tk2dAnimatedSubSpriteSimple FrontHideLaserBeamSprite = null;
    
    /// <summary>
    /// These hold the two incoming beam directions, as unit x,y steps, that the current orientation
    /// reflects. Only _setInputDirections writes them.
    /// </summary>
    protected int                   m_inputDir1x;
    protected int                   m_inputDir1y;
    protected int                   m_inputDir2x;
    protected int                   m_inputDir2y;
    
    public BtmBlockLaserMirror()
    {
    }
    
    public override void Awake()
    {
        base.Awake();
    }
    
    public override void Start()
    {
        base.Start();
        
        // The serialized orientation is applied after base.Start. The stick offset is then
        // refreshed because SetCustomStickOffset reads the input directions, through CanReflect,
        // that were just set.
        _updateAnim();
        
        if (m_stickBehavior != null)
        {
            m_stickBehavior.UpdateCustomOffset();
        }
    }
    
    protected void _updateAnim()
    {
        switch (m_direction)
        {
            case eMirrorDirection.LeftBottom:
            {
                BackSprite.Play(AnimLeftBottom);
                FrontHideLaserBeamSprite.Play(AnimLeftBottom);
                FrontSprite.Play(AnimLeftBottom + GlassSuffix);
                // Example: LeftBottom accepts beams moving (1,0) and (0,1). Reflect sends a (1,0)
                // beam out as (0,-1) and a (0,1) beam out as (-1,0).
                _setInputDirections(1, 0, 0, 1);
            } break;
            case eMirrorDirection.LeftTop:
            {
                BackSprite.Play(AnimLeftTop);
                FrontHideLaserBeamSprite.Play(AnimLeftTop);
                FrontSprite.Play(AnimLeftTop + GlassSuffix);
                _setInputDirections(1, 0, 0, -1);
            } break;
            case eMirrorDirection.RightBottom:
            {
                BackSprite.Play(AnimRightBottom);
                FrontHideLaserBeamSprite.Play(AnimRightBottom);
                FrontSprite.Play(AnimRightBottom + GlassSuffix);
                _setInputDirections(-1, 0, 0, 1);
            } break;
            case eMirrorDirection.RightTop:
            {
                BackSprite.Play(AnimRightTop);
                FrontHideLaserBeamSprite.Play(AnimRightTop);
                FrontSprite.Play(AnimRightTop + GlassSuffix);
                _setInputDirections(-1, 0, 0, -1);
            } break;
        }
        
        // The beam-hiding sub-sprite is rebuilt on every call. An orientation outside the four
        // cases keeps the previous animations and inputs.
        FrontHideLaserBeamSprite.Build();
    }
    
    public override void OnVisualBaseColorChanged(Color _color)
    {
        FrontHideLaserBeamSprite.color = FrontHideLaserBeamSprite.color.rgb(_color);
    }
    
    public override void DrawGroupStickHilight( Vector3 _highlightOffset, Material _hilightMaterial )
    {
        base.DrawGroupStickHilight(_highlightOffset, _hilightMaterial);
        // The glass front sprite is also drawn with the highlight, on top of the base highlight.
        _drawGroupHilight(FrontSprite.gameObject, _highlightOffset, _hilightMaterial);
    }
    
    protected void _setInputDirections(int _inx1, int _iny1, int _inx2, int _iny2)
    {
        m_inputDir1x = _inx1;
        m_inputDir1y = _iny1;
        m_inputDir2x = _inx2;
        m_inputDir2y = _iny2;
    }
    
    public bool CanReflect(int _inDirx, int _inDiry, bool _ignoreState = false)
    {
        // The inputs are passed as the ref outputs, so the reflected direction is thrown away and
        // only the boolean result is used.
        return Reflect(_inDirx, _inDiry, ref _inDirx, ref _inDiry, _ignoreState);
    }
    
    public bool Reflect(int _inDirx, int _inDiry, ref int _outDirx, ref int _outDiry, bool _ignoreState = false)
    {
        // With _ignoreState false, a sliding or shaking mirror reflects nothing.
        // SetCustomStickOffset passes true so that only the geometry is tested.
        if (!_ignoreState)
        {
            if (!Standing || Shaking)
                return false;
        }
        
        // Matching is exact. Only the two configured unit steps reflect, and any other direction,
        // including zero or a reversed input, returns false and leaves the outputs untouched.
        if (_inDirx == m_inputDir1x && _inDiry == m_inputDir1y)
        {
            _outDirx = -m_inputDir2x;
            _outDiry = -m_inputDir2y;
            return true;
        }
        else if (_inDirx == m_inputDir2x && _inDiry == m_inputDir2y)
        {
            _outDirx = -m_inputDir1x;
            _outDiry = -m_inputDir1y;
            return true;
        }
        
        return false;
    }
    
    protected override void _onStateChange(eBlockState _previousState, eBlockState _nextState)
    {
        base._onStateChange(_previousState, _nextState);
        // _updateStanding is called only when a slide ends in a standing state.
        if (BtmBlockBase.IsStandingState(_nextState) && BtmBlockBase.IsSlidingState(_previousState))
        {
            _updateStanding();
        }
    }
    
    public override void SetCustomStickOffset(SlimeStick _visuals, int _dir)
    {
        // Negating Neighbour[_dir] gives the direction of a beam entering from side _dir. If that
        // beam reflects, the stick is placed 0.002 lower in z than the glass front sprite;
        // otherwise it is placed 0.002 lower than the beam-hiding sprite.
        if (CanReflect(-Neighbour[_dir,0], -Neighbour[_dir,1], true))
        {
            _visuals.SetCustomOffset(_dir, FrontSprite.transform.localPosition.z - 0.002f);
        }
        else
        {
            _visuals.SetCustomOffset(_dir, FrontHideLaserBeamSprite.transform.localPosition.z - 0.002f);
        }
    }
    
    public override void SetPathCreatedDir(ePathCreatedDir _direction)
    {
        switch(_direction)
        {
            // Path-created orientations map one-to-one by name, and any other value is ignored.
            case ePathCreatedDir.LeftBottom:    Direction = eMirrorDirection.LeftBottom;    break;
            case ePathCreatedDir.LeftTop:       Direction = eMirrorDirection.LeftTop;       break;
            case ePathCreatedDir.RightBottom:   Direction = eMirrorDirection.RightBottom;   break;
            case ePathCreatedDir.RightTop:      Direction = eMirrorDirection.RightTop;      break;
        }
    }
    
    protected override bool _canDifferentMaterialStickInDir(ActorBase _other, int _dirId)
    {
        // Bit _dirId of the glass mask marks a glass side. Glass neighbours stick only on glass
        // sides, iron only on non-glass sides, and other materials never stick.
        if (_other.Material == eMaterial.Glass)
            return ((GetGlassMask() & (1<<_dirId)) > 0);
        else if (_other.Material == eMaterial.Iron)
            return ((GetGlassMask() & (1<<_dirId)) == 0);
        else return false;
    }
    
    protected override bool _canSameMaterialStickInDir(BtmBlockBase _other, int _dirId)
    {
        if (!base._canSameMaterialStickInDir(_other, _dirId))
            return false;
            
        // A matching ID means the other block is also a mirror, so the cast holds. The two
        // touching sides, this block's _dirId and the other's opposite side, must be both glass or
        // both non-glass.
        if (_other.ID == ID)
        {
            BtmBlockLaserMirror other = (BtmBlockLaserMirror)_other;
            int thisMask = GetGlassMask();
            int otherMask = other.GetGlassMask();
        
            // Example: a LeftBottom mirror has mask 0x6, and with _dirId 1 its bit is 1. The other
            // mirror must then also have bit OppositeDirId(1) set for the two to stick.
            thisMask = 1 & (thisMask >> _dirId);
            otherMask = 1 & (otherMask >> OppositeDirId(_dirId));
        
            return thisMask == otherMask;
        }
        
        return false;
    }
    
    protected override bool CanMagnetAttractOverride(eDirection _direction)
    {
        // Attraction is refused when the side facing the magnet, which is the opposite of the
        // magnet's direction, is glass.
        return ((GetGlassMask() & (1<<OppositeDirId(((int)_direction)))) == 0);
    }
    
    public int GetGlassMask()
    {
        // Each orientation sets exactly two of the four low bits: 0x6 sets bits 1 and 2, 0x5 bits
        // 0 and 2, 0xA bits 1 and 3, and 0x9 bits 0 and 3. An unknown value gives no glass side.
        switch(m_direction)
        {
            case eMirrorDirection.LeftBottom:   return 0x6;
            case eMirrorDirection.LeftTop:      return 0x5;
            case eMirrorDirection.RightBottom:  return 0xA;
            case eMirrorDirection.RightTop:     return 0x9;
            default:                            return 0x0;
        }
    }
    
    public override bool IsEditorOrientable()
    {
        return true;
    }
    
    public override void OnEditorOrientate(int _dirx, int _diry)
    {
        // The editor direction id maps to a corner: 0 gives RightBottom, 1 LeftBottom, 2 LeftTop
        // and 3 RightTop. Any other id leaves the orientation unchanged.
        int dirId = DirIdFromDirxDiry(_dirx, _diry);
        
        switch (dirId)
        {
            case 0: Direction = BtmBlockLaserMirror.eMirrorDirection.RightBottom;   break;
            case 1: Direction = BtmBlockLaserMirror.eMirrorDirection.LeftBottom;    break;
            case 2: Direction = BtmBlockLaserMirror.eMirrorDirection.LeftTop;       break;
            case 3: Direction = BtmBlockLaserMirror.eMirrorDirection.RightTop;      break;
        }
    }
}
