#!/usr/bin/python3
# Stands in for an RTSP network camera (the Manager's RTSP camera type): GStreamer's RTSP server
# (Debian: python3-gi gir1.2-gst-rtsp-server-1.0 gstreamer1.0-plugins-base/-good/-ugly) serving a
# live H.264 test picture at rtsp://127.0.0.1:<port>/live, RTP over UDP or TCP, to one user (Basic login).
# Usage: /usr/bin/python3 rtsp-camera.py [port=18654] [user=admin] [password=admin] [gop=10]
import sys
import gi
gi.require_version('Gst', '1.0')
gi.require_version('GstRtspServer', '1.0')
from gi.repository import Gst, GstRtspServer, GLib

port, user, password, gop = (sys.argv[1:] + ['18654', 'admin', 'admin', '10'][len(sys.argv) - 1:])[:4]
Gst.init(None)
server = GstRtspServer.RTSPServer()
server.set_address('127.0.0.1')
server.set_service(port)

factory = GstRtspServer.RTSPMediaFactory()
factory.set_launch('( videotestsrc is-live=true pattern=ball ! video/x-raw,width=320,height=240,framerate=25/1 '
                   '! x264enc tune=zerolatency speed-preset=ultrafast key-int-max=%s bframes=0 '
                   '! video/x-h264,profile=baseline ! rtph264pay name=pay0 pt=96 config-interval=-1 )' % gop)
factory.set_shared(True)
factory.add_role_from_structure(Gst.Structure.from_string(
    'user, media.factory.access=(boolean)true, media.factory.construct=(boolean)true')[0])
server.get_mount_points().add_factory('/live', factory)

auth = GstRtspServer.RTSPAuth()
token = GstRtspServer.RTSPToken()
token.set_string('media.factory.role', 'user')
auth.add_basic(GstRtspServer.RTSPAuth.make_basic(user, password), token)
server.set_auth(auth)

if server.attach(None) == 0:
    sys.exit('cannot listen on 127.0.0.1:%s' % port)
print('rtsp://127.0.0.1:%s/live (user %s)' % (port, user), flush=True)
GLib.MainLoop().run()
