/// <summary>Draw-depth layers; FixedSpriteLayer uses z = -((int)layer * 50 + subLayer).</summary>
public enum SpriteLayer
{
	GUI, ExpandedCardBackground, DialogBlack2,
	TroopSpritesA, TroopSpritesB, TroopSpritesC,
	APHPTextA, APHPTextB, APHPTextC,
}
