/*
 * Bloom quality levels; High is zero and is therefore the default value.
 */
namespace BloomProNS
{
    public enum EffectsQuality { High, Normal, Fast, Fastest }
}
