namespace ValbeLia.Services;

using Microsoft.AspNetCore.Mvc.Rendering;
using ValbeLia.Clients;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.Protos;

/// <summary>
/// Decides which Admin owns each trusted CA.
///
/// Worked out in order of confidence:
///
///   1. Our own certificate  → this Admin.
///   2. One of the controller's own CA fingerprints  → the controller's Admin.
///   3. The directory: a known Admin whose CA matches this fingerprint.
///   4. Otherwise we leave it blank rather than guess.
/// </summary>
public static class CaOwnership
{
    /// <summary>Marks each CA with its owner's id and name, where an owner can be found.</summary>
    public static void Annotate( IEnumerable<TrustedCaDto> trustedCas, AdminIdentitySnapshot identity, CoreControllerDto? controller, IReadOnlyList<KnownAdmin> directory )
    {
        // Fingerprints are normalized before any comparison, so the same fingerprint written in
        // another form can still match an owner.
        foreach ( var ca in trustedCas )
        {
            var fingerprint = AdminIdentityService.NormalizeFingerprint( ca.Sha256 );
            // A CA with no usable fingerprint is left without an owner.
            if ( fingerprint.Length == 0 )
            {
                continue;
            }

            // Our own fingerprints are compared as stored, with an ordinal match, and are not
            // normalized here.
            if ( identity.CaFingerprints.Contains( fingerprint, StringComparer.Ordinal ) )
            {
                ca.OwnedByThisAdmin = true;
                ca.OwnerId = identity.Id;
                // If this Admin has no name, a fixed fallback name is used.
                ca.OwnerName = identity.Name ?? "BradaVik";
                continue;
            }
            // The controller's fingerprints are normalized before they are compared, just like the
            // CA's.
            if ( controller != null &&  controller.CaFingerprints
                    .Select( AdminIdentityService.NormalizeFingerprint )
                    .Contains( fingerprint, StringComparer.Ordinal ) )
            {
                ca.OwnerId = controller.AdminId;
                // An empty controller name is stored as null, so "no name" always has one form.
                ca.OwnerName = string.IsNullOrEmpty( controller.AdminName ) ? null : controller.AdminName;
                continue;
            }

            // Last step. If the directory has no match, the owner fields stay as they were.
            var owner = AdminDirectoryService.FindByCa( directory, fingerprint );
            if ( owner != null )
            {
                ca.OwnerId = owner.Id;
                ca.OwnerName = owner.Name;
            }
        }

    }


    /// <summary>
    /// Fills in the controller's details from the directory when its Admin is known there.
    ///
    /// The network address is always taken from the directory; name, URL and contact
    /// are only filled in where the controller gave none itself.
    /// </summary>
    public static void Enrich( CoreControllerDto? controller, IReadOnlyList<KnownAdmin> directory )
    {
        // Our own controller is skipped, as is a controller that is null.
        if ( controller == null || controller.IsThisAdmin )
        {
            return;
        }

        var known = directory.FirstOrDefault( a => a.Id == controller.AdminId );
        if ( known == null )
        {
            return;
        }

        // Only the network address is copied even when it is empty. The fields below are only
        // filled in where the controller left them empty.
        controller.KnownOnNetwork = true;
        controller.NetworkAddress = known.Address;
        if ( string.IsNullOrEmpty( controller.AdminName ) && !string.IsNullOrEmpty( known.Name ) )
        {
            controller.AdminName = known.Name;
        }

        if ( string.IsNullOrEmpty( controller.AdminUrl ) && !string.IsNullOrEmpty( known.Url ) )
        {
            controller.AdminUrl = known.Url;
        }

        if ( string.IsNullOrEmpty( controller.Contact ) && !string.IsNullOrEmpty( known.Contact ) )
        {
            controller.Contact = known.Contact;
        }
    }


}
