using ValbeLia.Models;
using ValbeLia.Models.Enums;
using System.Collections.Generic;

namespace ValbeLia.Services
{
    /// <summary>
    /// A named sink (the owning entity), as opposed to an anonymous URI: the
    /// junction it is configured on, its type and its session.
    /// </summary>
    public readonly record struct AudioEntityOwnerKey(
        long JunctionId,
        EntityType EntityType,
        uint SessionId
    )
    {
        /// <summary>
        /// The key of an owner row, constructed once, here, rather than from three
        /// pieces of it in a fourth place.
        /// </summary>
        public static AudioEntityOwnerKey Of(AudioEntityModel entity) => new(
            entity.AtherInstanceAudioNetworkConfigurationModelId,
            entity.EntityType,
            entity.SessionId
        );
    }

    /// <summary>
    /// The owner of an audio entity: its key, its name and its write policy.
    /// </summary>
    public sealed record AudioEntityOwner(
        AudioEntityOwnerKey Key,
        string Name,
        string WritePolicy
    );

    /// <summary>
    /// How the media-matrix tables of one junction disagree: entities without
    /// an owner, and owners without an entity.
    /// </summary>
    public sealed record AudioEntityConsistency(
        IReadOnlyList<AudioEntityModel> Orphans,
        IReadOnlyList<AudioEntityOwner> Missing
    )
    {
        /// <summary>
        /// Consistent only when every entity has an owner and every owner has an entity. Either
        /// list being non-empty makes the junction inconsistent.
        /// </summary>
        public bool IsConsistent => Orphans.Count == 0 && Missing.Count == 0;
    }
}
