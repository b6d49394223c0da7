/// <summary>
/// Spells that have store products; their order indexes the dialog tables.
/// </summary>
public enum SpellType {
	UraeusProtection,
	UraeusRevenge,
	HorusAura,
	HorusRevenge
}
