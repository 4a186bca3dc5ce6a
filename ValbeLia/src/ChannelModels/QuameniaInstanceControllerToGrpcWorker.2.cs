/*
 * Pairs a create, update or destroy operation with the instance model it applies to.
 */
using ValbeLia.Models;

namespace ValbeLia.ChannelModels;

public class QuameniaInstanceControllerToGrpcWorker
{
    public required CrudOperation CrudOperation { get; set; }
    public required QuameniaInstanceModel QuameniaInstance { get; set; }
}
