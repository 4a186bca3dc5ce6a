using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20250327174628_ChangePanelConfig")]
    partial class ChangePanelConfig
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "9.0.0");

            modelBuilder.Entity("ValbeLia.Models.ActiveDirectoryGroupModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AccessLevel")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Section")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("ActiveDirectoryGroup");
                });

            modelBuilder.Entity("ValbeLia.Models.AtherInstanceModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDriftPackets")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AudioInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("AudioProvider")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("AudioRecordingFilePathTemplate")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("AudioRecordingLength")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GrpcUri")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<bool>("IgnoreMasterClock")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InboundJitterMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("InstanceType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LogFile")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("LogLevel")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MulticastTtl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("OutboundJitterMs")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PtpDomain")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PtpInterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("RpcPort")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SdpAddress")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("SdpPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SyncInterval")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("AtherInstance");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioConfigurationModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ConfigurationName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("InstanceType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Slug")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AudioConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioDirection")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("ChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("EntityType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<uint>("SessionId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("SessionId", "EntityType", "ChannelIndex", "AudioDirection")
                        .IsUnique();

                    b.ToTable("AudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("InboundStreamChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("OutboundStreamChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<long>("OutboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("AudioStreamChannelAssociation");
                });

            modelBuilder.Entity("ValbeLia.Models.DomainModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BaseDn")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("LdapServerIp")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("LdapServerPort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Domain");
                });

            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("Label")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.ToTable("InboundChannelConfigurationModel");
                });

            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Channels")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RemoteAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("RemoteAddressPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AudioConfigurationModelId");

                    b.ToTable("InboundStream");
                });

            modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Channels")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RemoteAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("RemoteAddressPort")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AudioConfigurationModelId");

                    b.ToTable("InputDeviceAudioStream");
                });

            modelBuilder.Entity("ValbeLia.Models.LocalUserGroupModel", b =>
                {
                    b.Property<int>("GroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("GroupId");

                    b.ToTable("LocalUserGroup");
                });

            modelBuilder.Entity("ValbeLia.Models.LoginModel", b =>
                {
                    b.Property<string>("UserName")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("GroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("UserName");

                    b.ToTable("Login");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("InterfaceAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("IpAddress")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("OutboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("OutboundStreamDestinationAddress");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Channels")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Codec")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PacketTimeMicroseconds")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("SessionVersion")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StreamName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AudioConfigurationModelId");

                    b.HasIndex("InboundStreamModelId");

                    b.ToTable("OutboundStream");
                });

            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Channels")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DeviceId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SampleRate")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioConfigurationModelId");

                    b.ToTable("OutputDeviceAudio");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasAnnotation("Relational:JsonPropertyName", "id");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("ListenChannelCount")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("ListenSessionId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumberOfKeys")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("OutboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PanelName")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<uint>("TalkChannelCount")
                        .HasColumnType("INTEGER");

                    b.Property<uint>("TalkSessionId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InboundStreamModelId");

                    b.HasIndex("OutboundStreamModelId");

                    b.ToTable("PanelConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long?>("AudioEntityId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioEntityModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Direction")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("PanelKeyId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PanelKeyModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioEntityId");

                    b.HasIndex("PanelKeyId");

                    b.ToTable("PanelKeyAudioEntity");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Activation")
                        .HasColumnType("INTEGER");

                    b.Property<long>("KeyPosition")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<long>("PanelConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PanelConfigurationModelId");

                    b.ToTable("PanelKey");
                });

            modelBuilder.Entity("ValbeLia.Models.PartyLineModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("AudioConfigurationModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Label")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PartyLine");
                });

            modelBuilder.Entity("ValbeLia.Models.RemoteChannelToOutputDeviceAudioModel", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gain")
                        .HasColumnType("INTEGER");

                    b.Property<long>("InboundStreamModelId")
                        .HasColumnType("INTEGER");

                    b.Property<long>("OutputDeviceAudioModelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutputDeviceChannelIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RemoteChannelIndex")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("OutputDeviceAudioModelId");

                    b.ToTable("RemoteChannelToOutputDeviceAudio");
                });

            modelBuilder.Entity("ValbeLia.Models.SystemConfiguration", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("UseLdap")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("SystemConfiguration");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioStreamChannelAssociationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("AudioStreamChannelAssociationItems")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("AudioStreamChannelAssociationItems")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InboundChannelConfigurationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("ChannelConfiguration")
                        .HasForeignKey("InboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioConfigurationModel", null)
                        .WithMany("InboundStreamItems")
                        .HasForeignKey("AudioConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.InputDeviceAudioStreamModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioConfigurationModel", null)
                        .WithMany("InputDeviceAudioStreamItems")
                        .HasForeignKey("AudioConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamDestinationAddressModel", b =>
                {
                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("DestinationAddresses")
                        .HasForeignKey("OutboundStreamModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioConfigurationModel", null)
                        .WithMany("OutboundStreamItems")
                        .HasForeignKey("AudioConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("OutboundStreamItems")
                        .HasForeignKey("InboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioConfigurationModel", null)
                        .WithMany("OutputDeviceAudioItems")
                        .HasForeignKey("AudioConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    b.HasOne("ValbeLia.Models.InboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("InboundStreamModelId");

                    b.HasOne("ValbeLia.Models.OutboundStreamModel", null)
                        .WithMany("PanelConfigurationItems")
                        .HasForeignKey("OutboundStreamModelId");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyAudioEntityModel", b =>
                {
                    b.HasOne("ValbeLia.Models.AudioEntityModel", "AudioEntity")
                        .WithMany("AssociatedPanelKeys")
                        .HasForeignKey("AudioEntityId");

                    b.HasOne("ValbeLia.Models.PanelKeyModel", "PanelKey")
                        .WithMany("Channels")
                        .HasForeignKey("PanelKeyId");

                    b.Navigation("AudioEntity");

                    b.Navigation("PanelKey");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.HasOne("ValbeLia.Models.PanelConfigurationModel", null)
                        .WithMany("KeyConfigurations")
                        .HasForeignKey("PanelConfigurationModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.RemoteChannelToOutputDeviceAudioModel", b =>
                {
                    b.HasOne("ValbeLia.Models.OutputDeviceAudioModel", null)
                        .WithMany("RemoteChannelToOutputDeviceAudioItems")
                        .HasForeignKey("OutputDeviceAudioModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ValbeLia.Models.AudioConfigurationModel", b =>
                {
                    b.Navigation("InboundStreamItems");

                    b.Navigation("InputDeviceAudioStreamItems");

                    b.Navigation("OutboundStreamItems");

                    b.Navigation("OutputDeviceAudioItems");
                });

            modelBuilder.Entity("ValbeLia.Models.AudioEntityModel", b =>
                {
                    b.Navigation("AssociatedPanelKeys");
                });

            modelBuilder.Entity("ValbeLia.Models.InboundStreamModel", b =>
                {
                    b.Navigation("AudioStreamChannelAssociationItems");

                    b.Navigation("ChannelConfiguration");

                    b.Navigation("OutboundStreamItems");

                    b.Navigation("PanelConfigurationItems");
                });

            modelBuilder.Entity("ValbeLia.Models.OutboundStreamModel", b =>
                {
                    b.Navigation("AudioStreamChannelAssociationItems");

                    b.Navigation("DestinationAddresses");

                    b.Navigation("PanelConfigurationItems");
                });

            modelBuilder.Entity("ValbeLia.Models.OutputDeviceAudioModel", b =>
                {
                    b.Navigation("RemoteChannelToOutputDeviceAudioItems");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelConfigurationModel", b =>
                {
                    b.Navigation("KeyConfigurations");
                });

            modelBuilder.Entity("ValbeLia.Models.PanelKeyModel", b =>
                {
                    b.Navigation("Channels");
                });
#pragma warning restore 612, 618
        }
    }
}
