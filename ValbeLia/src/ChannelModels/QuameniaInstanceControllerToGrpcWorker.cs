/*
 * Pairs one required CrudOperation with the AtherInstanceModel it acts on.
 */
using ValbeLia.Models;

namespace ValbeLia.ChannelModels;

public class AtherInstanceControllerToGrpcWorker
{
    public required CrudOperation CrudOperation { get; set; }
    public required AtherInstanceModel AtherInstance { get; set; }
}
