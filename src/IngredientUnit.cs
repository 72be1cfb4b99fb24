/// <summary>
/// Four ingredient measure units; Spoon is the default value.
/// </summary>
public enum IngredientUnit {
	Spoon,
	Cup,
	Bowl,
	Piece
}
