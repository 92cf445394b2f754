// Stand-in for the ArabicSupport library (right-to-left text shaping): only its namespace, which the game imports but never calls.
namespace ArabicSupport
{
	internal static class ArabicFixer
	{
	}
}
