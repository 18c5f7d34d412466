/*
 * Maps one ClientCredentials value to another; the input is named next.
 */
using CommonTools.QoS.TimersTree;

public interface IItemTransformer
{
    ClientCredentials Transform(ClientCredentials next);
}
