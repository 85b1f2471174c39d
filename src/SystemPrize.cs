/*
 * Immutable record of one prize option: its type, probability value, index and display name, all
 * set once by the constructor.
 */
using UnityEngine;

public class SystemPrize {

	public SystemPrize (PrizesEnum type, int probability, int index, string name) {
		Index = index;
		Probability = probability;
		PrizeType = type;
		Name = name;
	}

	public int Probability { get; private set; }

	public int Index { get; private set; }

	public PrizesEnum PrizeType { get; private set; }

	public string Name { get; private set; }
}
