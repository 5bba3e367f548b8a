// A sprite that shows a part of its sprite (a decal shadow's halves); DecalShadow sets its colour and scale.
public class tk2dSubSpriteSimple : tk2dSprite
{
}
